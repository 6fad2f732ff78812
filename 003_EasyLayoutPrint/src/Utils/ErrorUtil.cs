/*
 * Turns numeric error codes into localized dialog messages and decides whether an error must end
 * the application. Every path goes through CreateErrorMessageParam, which looks the code up in
 * ErrorMessageList, fills in format arguments and writes a trace entry. CreateErrorMessage and
 * CreateErrorConfirmMessage only build a DialogMessage for the caller. ShowSTAErrorDialog shows
 * the dialog on its own STA thread, waits for it, then shuts the application down when the entry
 * requires it. The static isShutdowning flag turns every later ShowSTAErrorDialog call into a
 * no-op once shutdown has started.
 */
using EasyLayoutPrint.Properties;
using EasyLayoutPrint.Utils.MessageDialog;
using EasyLayoutPrint.Utils.MessageDialog.View;
using EasyLayoutPrint.Utils.MessageDialog.ViewModel;
using Elp.Log;
using Elp.Log.LogginFormat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;

namespace EasyLayoutPrint.Utils
{
    public static class ErrorUtil
    {
        /// <summary>
        /// Used by code 95, the only entry whose message does not come from Resources.
        /// </summary>
        private static readonly string ResorceDllNotFound = "ResourceDLL not found.";

        /// <summary>
        /// Each entry holds a code, message, icon and shutdown flag. Codes must be unique because
        /// lookups take the first match. Messages with placeholders are filled in by
        /// CreateErrorMessageParam.
        /// </summary>
        private static readonly List<ErrorMessageParam> ErrorMessageList
            = new List<ErrorMessageParam>()
        {
            new ErrorMessageParam() { Code = 9998, Message = Resources.MEBInvalidSystemMessage, Icon = IconType.Error, IsShutdown = true},
            new ErrorMessageParam() { Code = 9997, Message = Resources.MEBInvalidArgument, Icon = IconType.Error, IsShutdown = true},
            new ErrorMessageParam() { Code = 21, Message = Resources.MEBFailedCreateDataCause, Icon = IconType.Error, IsShutdown = true },
            new ErrorMessageParam() { Code = 22, Message = Resources.MEBFailedCreateData, Icon = IconType.Error, IsShutdown = true },
            new ErrorMessageParam() { Code = 23, Message = Resources.MEBFailedLoadingImageFiles, Icon = IconType.None, IsShutdown = false },
            new ErrorMessageParam() { Code = 24, Message = Resources.MEBFatalFailedLoadingImageFiles, Icon = IconType.Error , IsShutdown = true},
            new ErrorMessageParam() { Code = 25, Message = Resources.MEBUnsupportedFiles, Icon = IconType.None , IsShutdown = false},
            new ErrorMessageParam() { Code = 26, Message = Resources.MEBFormDBOver, Icon = IconType.None , IsShutdown = false},
            new ErrorMessageParam() { Code = 27, Message = Resources.MEBNotReadFiles, Icon = IconType.None , IsShutdown = false},
            new ErrorMessageParam() { Code = 31, Message = Resources.MEBSetPaperSize, Icon = IconType.None, IsShutdown = false},
            new ErrorMessageParam() { Code = 32, Message = Resources.MEBFailedCreatePrintImage, Icon = IconType.None , IsShutdown = false},
            new ErrorMessageParam() { Code = 33, Message = Resources.MEBFailedSetPrintParam, Icon = IconType.None, IsShutdown = false },
            new ErrorMessageParam() { Code = 34, Message = Resources.MEBFormDBOverByPrint, Icon = IconType.None, IsShutdown = false },
            new ErrorMessageParam() { Code = 41, Message = Resources.MEBFailedInitSpooler, Icon = IconType.None, IsShutdown = false },
            new ErrorMessageParam() { Code = 42, Message = Resources.MEBFailedInitOffLine, Icon = IconType.None, IsShutdown = false },
            new ErrorMessageParam() { Code = 43, Message = Resources.MEBInvalidPrintTime, Icon = IconType.None, IsShutdown = false },
            new ErrorMessageParam() { Code = 51, Message = Resources.MEBFailedGetPrinterParam, Icon = IconType.Error, IsShutdown = true },
            new ErrorMessageParam() { Code = 62, Message = Resources.MEBNotExistsPrintObject, Icon = IconType.None, IsShutdown = false },
            new ErrorMessageParam() { Code = 63, Message = Resources.MEBNotExistsPrintPage, Icon = IconType.None, IsShutdown = false },
            new ErrorMessageParam() { Code = 71, Message = Resources.MEBSaveEditDataCommonError,  Icon = IconType.None, IsShutdown = false },
            new ErrorMessageParam() { Code = 72, Message = Resources.MEBSaveEditDataMemoryError, Icon = IconType.None, IsShutdown = false },
            new ErrorMessageParam() { Code = 73, Message = Resources.MEBCommonEditDataError,  Icon = IconType.None, IsShutdown = false },
            new ErrorMessageParam() { Code = 74, Message = Resources.MEBCorruptedEditDataError , Icon = IconType.None, IsShutdown = false },
            new ErrorMessageParam() { Code = 75, Message = Resources.MEBUnmatchEditDataPrinterError2 , Icon = IconType.None, IsShutdown = false },
            new ErrorMessageParam() { Code = 76, Message = Resources.MEBEditDataUnmatchedSettingError ,  Icon = IconType.None, IsShutdown = false },
            new ErrorMessageParam() { Code = 77, Message = Resources.MEBReadMultiEditDataError ,  Icon = IconType.None, IsShutdown = false },
            new ErrorMessageParam() { Code = 78, Message = Resources.MEBReadEditDataErrorWhileStartingApp ,  Icon = IconType.Error, IsShutdown = false },
            new ErrorMessageParam() { Code = 80, Message = Resources.MEBIncompatibleProjectFileError, Icon = IconType.None, IsShutdown = false },
            new ErrorMessageParam() { Code = 81, Message = Resources.MEBIncompatibleProjectFileErrorWithUpdateNotify, Icon = IconType.None, IsShutdown = false},
            new ErrorMessageParam() { Code = 82, Message = Resources.MEBInputProjectFileMayBeModifiedWarning, Icon = IconType.None, IsShutdown = false},
            new ErrorMessageParam() { Code = 91, Message = Resources.MEBUnexpectedError, Icon = IconType.Error, IsShutdown = true },
            new ErrorMessageParam() { Code = 92, Message = Resources.MEBInsufficientMemory, Icon = IconType.Error, IsShutdown = true },
            new ErrorMessageParam() { Code = 93, Message = Resources.MEBCanNotStartUpToInternalError, Icon = IconType.Error, IsShutdown = true },
            new ErrorMessageParam() { Code = 94, Message = Resources.MEBCapacityShortageToHDD, Icon = IconType.None, IsShutdown = false },
            new ErrorMessageParam() { Code = 95, Message = ResorceDllNotFound, Icon = IconType.Error, IsShutdown = true },
            new ErrorMessageParam() { Code = 96, Message = Resources.MEBInsufficientMemory, Icon = IconType.None, IsShutdown = false },
            new ErrorMessageParam() { Code = 101, Message = Resources.MEBSaveHistoryDataCommonError, Icon = IconType.None, IsShutdown = false },
            new ErrorMessageParam() { Code = 102, Message = Resources.MEBCapacityOverHDDForPrintingHistory, Icon = IconType.None, IsShutdown = false },
            new ErrorMessageParam() { Code = 103, Message = Resources.MEBCorruptedPrintingHistoryError, Icon = IconType.None, IsShutdown = false },
            new ErrorMessageParam() { Code = 104, Message = Resources.MEBNotFoundHistoryDataPrinterError, Icon = IconType.None, IsShutdown = false },
            new ErrorMessageParam() { Code = 105, Message = Resources.MEBUnmatchHistoryDataError, Icon = IconType.None, IsShutdown = false },
            new ErrorMessageParam() { Code = 107, Message = Resources.MEBPrintingHistoryMayBeModifiedWarning, Icon = IconType.None, IsShutdown = false },
        };
        /// <summary>
        /// Set once shutdown begins and never reset. ShowSTAErrorDialog checks it first, so an
        /// error raised during shutdown shows no further dialog.
        /// </summary>
        private static bool isShutdowning = false;

        /// <summary>
        /// Builds a Message-type dialog for the caller to show. It never shuts anything down;
        /// IsFatalError gives that decision separately.
        /// </summary>
        public static DialogMessage CreateErrorMessage(int errorCode, params object[] obj)
        {
            ErrorMessageParam param = CreateErrorMessageParam(errorCode, obj);

            string errorMessage = param.Message;

            return new DialogMessage(Resources.WTLTitleName, DialogType.Message
                                    , errorMessage, param.Icon);
        }

        /// <summary>
        /// Same lookup and formatting as CreateErrorMessage, but the dialog type is Confirmation.
        /// </summary>
        public static DialogMessage CreateErrorConfirmMessage(int errorCode, params object[] obj)
        {
            ErrorMessageParam param = CreateErrorMessageParam(errorCode, obj);

            string errorMessage = param.Message;

            return new DialogMessage(Resources.WTLTitleName, DialogType.Confirmation
                                    , errorMessage, param.Icon);
        }


        /// <summary>
        /// 終了処理が必要か判定
        /// </summary>
        public static bool IsFatalError(int errorCode)
        {
            // This fallback leaves IsShutdown false, unlike the fatal table entries. A code
            // missing from ErrorMessageList, such as 500, is therefore reported as not fatal. Only
            // IsShutdown is read from it.
            ErrorMessageParam param = new ErrorMessageParam()
            {
                Code = 21,
                Message = Resources.WTLTitleName,
                Icon = IconType.Error
            };

            if (ErrorMessageList.Any(em => em.Code == errorCode))
            {
                param = ErrorMessageList.First(em => em.Code == errorCode);
            }

            return param.IsShutdown;
        }

        public static bool IsNotSupportDropFiles(int errorCode)
        {
            if (errorCode != 25) return false;
            return true;
        }

        public static bool IsFailedInitSpooler(int errorCode)
        {
            return errorCode == 41;
        }

        public static bool IsFormDBOver(int errorCode)
        {
            if (errorCode != 26) return false;
            return true;
        }

        /// <summary>
        /// Code 96 shares its message with 92, but only 92 has IsShutdown set.
        /// </summary>
        public static bool IsInsufficientMemoryNotShutDown(int errorCode)
        {
            return errorCode == 96;
        }

        public static bool IsNotReadFiles(int errorCode)
        {
            if (errorCode != 27) return false;
            return true;
        }
        
        
        /// <summary>
        /// Shows the error dialog and blocks the calling thread until it closes. The application
        /// then shuts down when the code's entry has IsShutdown, or when anything in the display
        /// path throws. Arguments in obj fill the message's placeholders.
        /// </summary>
        public static void ShowSTAErrorDialog(int errorCode, params object[] obj)
        {
            // Once shutdown has begun, no dialog is shown and shutdown is not requested again.
            if (isShutdowning)
            {
                return;
            }
            // Starts true, so an exception before the entry's flag is read at the end of the try
            // still leads to shutdown.
            bool isShutdown = true;
            try
            {
                // Runs a full collection, waits for finalizers, then collects again to reclaim
                // what those finalizers released, before a new thread and window are created.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();

                ErrorMessageParam param = CreateErrorMessageParam(errorCode, obj);

                string errorMessage = param.Message;
                // WPF windows need an STA thread, so the dialog runs on a thread of its own with
                // its own loop via ShowDialog, whatever the caller's apartment is.
                Thread tr = new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        // If DialogWindow cannot be created or shown, the catch below falls back
                        // to a plain MessageBox on this same thread with the same text.
                        DialogWindow window = new DialogWindow();

                        window.DataContext = new DialogViewModel(
                                                new DialogMessage(Resources.WTLTitleName, DialogType.Message
                                                                , errorMessage, param.Icon));
                        window.Topmost = true;
                        window.ShowDialog();
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(errorMessage, Resources.WTLTitleName,
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                }));
                tr.SetApartmentState(ApartmentState.STA);
                tr.Start();
                // Spins until the dialog thread ends, that is, until the dialog or the fallback
                // box is closed. Only then is the shutdown decision made.
                do
                { }
                while (tr.IsAlive);

                // Reached only when no exception escaped. For an unknown code this is false, taken
                // from the fallback entry.
                isShutdown = param.IsShutdown;
            }
            catch (Exception e)
            {
                {
                    // BeginInvoke queues the box on the application dispatcher and returns at
                    // once, so shutdown is requested without waiting for the box.
                    isShutdown = true;

                    // MEBUnexpectedError is formatted with the exception text as its first
                    // argument.
                    string message = string.Format(Resources.MEBUnexpectedError, e.Message);
                    (Application.Current as App).Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MessageBox.Show(message, Resources.WTLTitleName,
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                    }));
                }
            }
            
            if (isShutdown)
            {
                // The flag is set before Applicaton_Shutdown so that errors raised while shutting
                // down return at once. The call is skipped when Application.Current is not an App.
                isShutdowning = true;
                (Application.Current as App)?.Applicaton_Shutdown();
            }
        }

        /// <summary>
        /// Returns a copy of the matching entry, because ErrorMessageParam is a struct, so
        /// formatting below never alters ErrorMessageList. Example: code 23 with one argument gives
        /// MEBFailedLoadingImageFiles formatted with that argument and IsShutdown false.
        /// </summary>
        private static ErrorMessageParam CreateErrorMessageParam(int errorCode, params object[] obj)
        {
            // Fallback for unknown codes: the window title as message, the error icon, and
            // IsShutdown left false.
            ErrorMessageParam param = new ErrorMessageParam()
            {
                Code = 21,
                Message = Resources.WTLTitleName,
                Icon = IconType.Error
            };

            if (ErrorMessageList.Any(em => em.Code == errorCode))
            {
                param = ErrorMessageList.First(em => em.Code == errorCode);
            }

            // Formatting happens only when arguments were passed; otherwise the message text is
            // used verbatim. With arguments, string.Format throws FormatException if a placeholder
            // index exceeds the arguments supplied.
            if (obj.Count() > 0)
            {
                param.Message = string.Format(param.Message, obj);
            }

            // The final text is logged only when trace logging is enabled.
            if (Logger.EnableTraceLog)
            {
                Logger.WriteLine(new TextLoggingFormat().DetailsFormat("ErrorMessage", param.Message));
            }

            return param;
        }

        private struct ErrorMessageParam
        {
            public int Code { get; set; }
            public string Message { get; set; }
            public IconType Icon { get; set; }
            /// <summary>
            /// True when showing this error must end the application; read by IsFatalError and
            /// ShowSTAErrorDialog.
            /// </summary>
            public bool IsShutdown { get; set; }
        }
    }
}
