/*
 * Keeps one running instance per machine by means of a named semaphore with a count of 1.
 * AppAlreadyRunning tries to open that semaphore; if none exists, it creates it, takes the count
 * and reports this process as the first. If the open succeeds, it looks for another process of the
 * same name with a main window and restores or foregrounds it. _semaphore is the static state
 * shared with Release, which gives back the count the first instance took. CheckExistingProcess is
 * a separate name-only test that does not touch the semaphore.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Zalvodor.Core;
using Zalvodor.Interop;
using Zalvodor.Properties;
using Zalvodor.Views;

namespace Zalvodor.Utils
{
    /// <summary>
    /// Single application instance helper
    /// </summary>
    public class SingleAppHelper
    {
        // Semaphore that is used to determine if another application instance is already running
        static Semaphore _semaphore;

        /// <summary>
        /// Check if an another singleton application instance is already running
        /// </summary>
        /// <returns>true - there is another running instance, false - no</returns>
        public static bool AppAlreadyRunning()
        {
            try
            {
                // The Global\ prefix puts the name in the machine-wide kernel namespace, so
                // instances in other logon sessions see the same object.
                _semaphore = Semaphore.OpenExisting("Global\\DiskDefragmenter.Semaphore.MultiInstance");
            }
            catch (WaitHandleCannotBeOpenedException) // handle not open - first instance
            {
                // Initial and maximum count are both 1, and WaitOne takes that count at once, so
                // the semaphore stays at zero while this instance runs. A semaphore has no owning
                // thread, so Release may come from any thread. When another instance created it
                // first, its count is taken and this instance goes on as the second one.
                _semaphore = new Semaphore(1, 1, "Global\\DiskDefragmenter.Semaphore.MultiInstance");
                if (_semaphore.WaitOne(0))
                {
                    return false;
                }
            }
            catch (UnauthorizedAccessException)
            {
                // handle belongs to another user
                MessageDialog.ShowDialog(MessageDialog.DefaultTitle,
                    string.Format(Resources.Common_UnableToStart_AnotherUser, ProductInfoHelper.Product), null,
                    MessageDialogImage.Error, MessageDialogButtons.Ok);
                LogHelper.Log(LogLevel.Error, "V-locity exited as already running by another user.");
                return true;
            }
            catch (Exception ex)
            {
                // another instance is running and a handle is opened - activate other window
                MessageDialog.ShowDialog(MessageDialog.DefaultTitle,
                    string.Format(Resources.Common_UnableToStart_AnotherProcess, ProductInfoHelper.Product), null,
                    MessageDialogImage.Error, MessageDialogButtons.Ok);
                LogHelper.Log(ex, "V-locity is already running on another process (unable to open semaphore).");
                return true;
            }

            // If we got here - semaphore is opened and another instance is running
            Process process;
            IntPtr handle = GetAppWindowHandle(out process);
            // No other same-name process has a main window; the user is told and true is still
            // returned, so startup stops anyway.
            if (handle == IntPtr.Zero)
            {
                // Already running instance window is not found
                MessageDialog.ShowDialog( MessageDialog.DefaultTitle,
                                         string.Format(Resources.Common_UnableToStart_AnotherProcess, ProductInfoHelper.Product), null,
                                         MessageDialogImage.None, MessageDialogButtons.Ok);
                LogHelper.Log(LogLevel.Warning, "V-locity is already running on another process (unable to get Window handle).");
                return true;
            }

            // A minimized window is restored asynchronously; otherwise the window is only brought
            // to the foreground.
            if (WinApiNativeMethods.IsIconic(handle))
            {
                WinApiNativeMethods.ShowWindowAsync(handle, WinApiNativeMethods.SW_RESTORE);
            }
            else
            {
                WinApiNativeMethods.SetForegroundWindow(handle);
            }
            return true;
        }

        public static void Release()
        {
            _semaphore.Release();    // release semaphore                
        }

        /// <summary>
        /// Get window handle for already running application window
        /// </summary>
        /// <returns>handle, zero IntPtr.Zero - if no running app found</returns>
        static IntPtr GetAppWindowHandle(out Process process)
        {
            // Takes the first other process with the same name and a nonzero main window, in the
            // order GetProcessesByName returns them; instances without a window are skipped.
            process = null;
            IntPtr handle = IntPtr.Zero;
            Process current = Process.GetCurrentProcess();

            // Enumerate all processes with the same name as current 
            Process[] processes = Process.GetProcessesByName(current.ProcessName);
            foreach (Process p in processes)
            {
                // Skip current process
                if ((p.Id != current.Id) && (p.MainWindowHandle != IntPtr.Zero))
                {
                    process = p;
                    handle = p.MainWindowHandle;
                    break;
                }
            }

            return handle;
        }

        /// <summary>
        /// Returns true at the first other process with the same name whether or not it has a
        /// window; show only decides whether that window is activated.
        /// </summary>
        public static bool CheckExistingProcess(bool show)
        {
            Process current = Process.GetCurrentProcess();

            // Enumerate all processes with the same name as current and show their windows
            foreach (Process p in Process.GetProcesses())
            {
                // Skip current process
                if ((p.Id != current.Id) && (p.ProcessName == current.ProcessName))
                {
                    if (show)
                    {
                        IntPtr handle = p.MainWindowHandle;
                        if (handle != IntPtr.Zero)
                        {
                            if (WinApiNativeMethods.IsIconic(handle))
                            {
                                WinApiNativeMethods.ShowWindowAsync(handle, WinApiNativeMethods.SW_RESTORE);
                            }
                            else
                            {
                                WinApiNativeMethods.SetForegroundWindow(handle);
                            }
                        }
                    }
                    return true;
                }
            }

            return false;
        }
    }
}
