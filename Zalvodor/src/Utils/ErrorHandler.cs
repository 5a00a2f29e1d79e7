/*
 * Validates semicolon-separated e-mail lists and exclusion paths against shared compiled regexes,
 * and sends warnings, errors and exceptions to modal message dialogs. Exceptions pass through
 * GetMessageAndDetails, which swaps in a localized message for known exception types and otherwise
 * attaches the stack trace as details; LogException writes the same pair to the log. ShowException
 * keeps a static counter so that only one exception dialog is open at a time, and calls made while
 * one is showing return without displaying anything. The debug helpers are removed from builds
 * without the DEBUG symbol.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Zalvodor.Core;
using Zalvodor.Framework;
using Zalvodor.Properties;
using Zalvodor.Views;

namespace Zalvodor.Utils
{
    //================================================================================
    //      ErrorHandler
    //================================================================================

    /// <summary>
    /// A class to centralize the handling of errors and their display.
    /// </summary>
    public class ErrorHandler
    {
        /// <summary>
        /// Limit checked against _numExceptionsDisplayed; with 1, an exception reported while the
        /// first dialog is still open is dropped, not queued.
        /// </summary>
        private const int MAX_EXCEPTIONS_TO_DISPLAY = 1;

        public const string EmailRegexValidationPattern = @"^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?$";

        /// <summary>
        /// An optional drive prefix, then any number of backslash-led segments without the listed
        /// characters, then an optional trailing backslash: "C:\Temp\" and "\Logs" match, a bare
        /// "C:" matches too, and anything with a forward slash fails.
        /// </summary>
        public const string FileExclusionPathRegexValidationPattern = @"(^[a-zA-Z]:|^)(\\([^\\/:""<>|])+)*\\{0,1}$"; 

        /// <summary>
        /// IgnoreCase lets upper-case addresses match the lower-case character classes in the
        /// pattern; the instance is static and shared by every call.
        /// </summary>
        public static Regex EmailValidator = new Regex(EmailRegexValidationPattern,
                                                       RegexOptions.Compiled
                                                       | RegexOptions.IgnoreCase
                                                       | RegexOptions.Singleline);


        public static Regex FileExclusionPathValidator = new Regex(FileExclusionPathRegexValidationPattern,
                                                       RegexOptions.Compiled
                                                       | RegexOptions.IgnoreCase
                                                       | RegexOptions.Singleline);

        /// <summary>
        /// Number of exception dialogs currently open; raised before the modal ShowDialog call and
        /// lowered after it returns, so it is nonzero only while a dialog is up.
        /// </summary>
        private static volatile int _numExceptionsDisplayed;

        public static void ValidateEmailList(string emailList, out string validEmails, out string invalidEmails)
        {
            StringBuilder sbValidEmails = new StringBuilder(256);
            StringBuilder sbInvalidEmails = new StringBuilder(256);

            string[] emails = emailList.Split(';');
            foreach (string email in emails)
            {
                string emailNoWhitespace = email.Trim();

                if (!emailNoWhitespace.Length.Equals(0))
                {
                    if (IsValidEmail(emailNoWhitespace))
                    {
                        sbValidEmails.Append(emailNoWhitespace).Append(';');
                    }
                    else
                    {
                        sbInvalidEmails.Append(AppConstants.Bullet).Append(' ').Append(emailNoWhitespace).Append(Environment.NewLine);
                    }
                }
            }

            validEmails = sbValidEmails.ToString();

            invalidEmails = string.Empty;
            if (sbInvalidEmails.Length > 0)
            {
                // Drops the newline after the last bullet so the message does not end with an
                // empty line.
                sbInvalidEmails.Length -= Environment.NewLine.Length;

                invalidEmails = Properties.Resources.Common_InvalidEmails + Environment.NewLine + sbInvalidEmails;
            }

        }

        /// <summary>
        /// Single-address form: both outputs start empty and stay empty for blank input; otherwise
        /// exactly one is filled, the invalid one prefixed with a localized label.
        /// </summary>
        public static void ValidateEmail(string email, out string validEmail, out string invalidEmail)
        {
            validEmail = string.Empty;
            invalidEmail = string.Empty;
            email = email.Trim();

            if (email.Length.Equals(0))
            {
                return;
            }

            if (IsValidEmail(email))
            {
                validEmail = email;
                return;
            }

            invalidEmail = Zalvodor.Properties.Resources.Common_InvalidEmail + " " + email;
        }

        public static bool IsValidEmail(string email)
        {
            return EmailValidator.IsMatch(email);
        }

        public static bool IsValidFileExclusionPath(string path)
        {
            // Both tests must pass, so characters the regex class still allows, such as control
            // characters, are rejected by the GetInvalidPathChars check.
            return FileExclusionPathValidator.IsMatch(path) && (path.IndexOfAny(Path.GetInvalidPathChars()) == -1);
        }

        //================================================================================
        //  General Use Error Messages
        //================================================================================

        public static void ShowWarning(string message)
        {
            // Falls back to the dialog's default title as the heading.
            ShowWarning(message, MessageDialog.DefaultTitle);
        }

        public static void ShowWarning(string message, string heading)
        {
            MessageDialog.ShowDialog(heading, message, null, MessageDialogImage.Warning, MessageDialogButtons.Ok);
        }

        public static void ShowError(string message, string details = null)
        {
            // Warnings never carry details; errors pass details, which may be null, through to the
            // dialog.
            MessageDialog.ShowDialog(MessageDialog.DefaultTitle, message, details, MessageDialogImage.Error, MessageDialogButtons.Ok);
        }

        //================================================================================
        //  Exception Handling
        //================================================================================

        public static void ShowExceptionOnUIThread(Exception ex, string message = null)
        {
            // Lets worker threads report an exception by marshalling the dialog call through
            // Execute.OnUIThread.
            Execute.OnUIThread(() => ShowException(ex, message));
        }
        
        public static void ThrowExceptionOnUIThread(Exception ex, string message = null)
        {
            // Rethrows ex inside the UI-thread delegate, so it surfaces on that thread instead of
            // on the caller's.
            Execute.OnUIThread(() => { throw ex; });
        }


        public static void ShowException(Exception ex, string message = null)
        {
            ShowException(null, ex, message);
        }

        private static void ShowException(Window owner, Exception ex, string message = null)
        {
            // The counter check comes first, so an exception raised while a dialog is open is
            // silently skipped, including one raised by code that runs during the dialog.
            if (_numExceptionsDisplayed >= MAX_EXCEPTIONS_TO_DISPLAY)
            {
                return;
            }

            _numExceptionsDisplayed++;
            string details;
            // message is passed by ref so a caller-supplied text survives and can be extended;
            // details comes back null for known exceptions.
            GetMessageAndDetails(ex, ref message, out details);
            // The copy-to-clipboard button lets the user take the message and stack trace out of
            // the dialog.
            MessageDialog.ShowDialog(owner, MessageDialog.DefaultTitle, message, details, MessageDialogImage.Error, MessageDialogButtons.OkCopyToClipboard);
            _numExceptionsDisplayed--;
        }

        public static void LogException(Exception ex, string message = null)
        {
            string details;
            GetMessageAndDetails(ex, ref message, out details);
            // Logs the same message and details the dialog would show, joined by a newline; for a
            // mapped exception the details part is empty.
            LogHelper.Log(ex, message + Environment.NewLine + details);
        }

        /// <summary>
        /// Mapped exception: the friendly text replaces a null message or is appended after a
        /// space, and details is null. Otherwise a null message becomes a localized problem text
        /// formatted with the product name, and details is the stack trace from LogHelper.
        /// </summary>
        private static void GetMessageAndDetails(Exception ex, ref string message, out string details)
        {
            string userFriendlyMessage;
            if (GetUserFriendlyErrorMessage(ex, out userFriendlyMessage))
            {
                //append the user-friendly message to the message if one exists
                message = message == null ? userFriendlyMessage : message + " " + userFriendlyMessage;
                details = null;
            }
            else
            {
                if (message == null)
                {
                    message = string.Format(Resources.Error_ProblemEncountered, ProductInfoHelper.Product);
                }
                details = LogHelper.GetExceptionStackTrace(ex);
            }
        }

        /// <summary>
        /// Checks for specific known exceptions and attempts to map them 
        /// to a user-friendly message.
        /// </summary>
        private static bool GetUserFriendlyErrorMessage(Exception ex, out string message)
        {
            // Only BadImageFormatException is mapped. IntPtr.Size is 8 in a 64-bit process, so
            // there the format arguments are "32" as required and "64" as current, and the reverse
            // in a 32-bit process.
            if (ex is BadImageFormatException)
            {
                bool isX64 = (IntPtr.Size == 8);
                string thisPlatform = isX64 ? "64" : "32";
                string requiredPlatform = isX64 ? "32" : "64";

                message = string.Format(Resources.Error_BadImageFormatException, ProductInfoHelper.Product, requiredPlatform, thisPlatform);
                return true;
            }

            // The out value must be set on the false path as well; GetMessageAndDetails does not
            // read it then.
            message = null;
            return false;
        }

        //================================================================================
        //  Debugging support
        //================================================================================

        [Conditional("DEBUG")]
        public static void ShowDebug(string message)
        {
            MessageDialog.ShowDialog("Debug", message, null, MessageDialogImage.None, MessageDialogButtons.Ok);
        }

        [Conditional("DEBUG")]
        public static void ShowDebug(Exception ex, string message = null)
        {
            // Goes through the same one-dialog gate as ShowException.
            ShowException(ex, message);
        }
    }
}
