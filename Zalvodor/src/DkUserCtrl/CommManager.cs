/*
 * The console's receiving end of the engine link. It opens a hidden message-only window and
 * registers its handle with RpcCommMgr (RegisterWindowForCallback); each WM_COPYDATA the engine
 * sends to it carries a command id (dwData) and the answer's XML as UTF-16 text (lpData, cbData
 * bytes), which it hands to RpcCommMgr.CallBack, where the managers pick it up from UIUpdate.
 * The window has its own thread and message loop, so answers arrive while the UI thread waits for
 * them (App.CheckConnectionState). Stop unregisters, closes the window and ends that loop. One
 * instance (GetInstance), created by App once RpcCommMgr.Init has succeeded.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Forms;
using Zalvodor.Core;

namespace DkUserCtrl
{
    public class CommManager : NativeWindow
    {
        private const int WM_COPYDATA = 0x004A;
        private static readonly IntPtr HWND_MESSAGE = new IntPtr(-3);

        private static CommManager _instance;
        private Dispatcher _dispatcher;

        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        private CommManager()
        {
            var created = new ManualResetEvent(false);
            new Thread(() =>
            {
                CreateHandle(new CreateParams { Caption = "Zalvodor.CommManager", Parent = HWND_MESSAGE });
                _dispatcher = Dispatcher.CurrentDispatcher;
                created.Set();
                Dispatcher.Run();
            }) { IsBackground = true, Name = "CommManager" }.Start();
            created.WaitOne();
            RpcCommMgr.GetInstance().RegisterWindowForCallback(Handle);
        }

        public static CommManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new CommManager();
            }
            return _instance;
        }

        public void Stop()
        {
            if (Handle == IntPtr.Zero)
                return;

            RpcCommMgr.GetInstance().RegisterWindowForCallback(IntPtr.Zero);
            _dispatcher.BeginInvoke(new Action(DestroyHandle));
            _dispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg != WM_COPYDATA)
            {
                base.WndProc(ref m);
                return;
            }

            var data = (COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam, typeof(COPYDATASTRUCT));
            string xml = data.cbData > 0 ? Marshal.PtrToStringUni(data.lpData, data.cbData / 2).TrimEnd('\0') : string.Empty;
            RpcCommMgr.CallBack(RpcCommMgr.GetInstance().ComputerName, (uint)data.dwData.ToInt64(), xml);
            m.Result = new IntPtr(1);
        }
    }
}
