/*
 * Wraps a native analytics service for the app. initialize obtains a service manager, starts it
 * with the executable's version and registers one shared tracker; every other public method
 * returns early, or returns false, while that manager is IntPtr.Zero. Event data is collected in a
 * native parameter builder kept in one field per event name. The setParam methods add values to
 * it, and sendParameters or sendUserProperties turn it into a node, send it and delete the
 * builder, so the next event starts empty. Dispose removes the tracker and clears the manager, so
 * later calls do nothing.
 */
using System;
using Elp.Config;
using Elp.Log;
using System.Text;

namespace Elp.AP
{
    /// <summary>
    /// AppAnalyze Handler Definition.
    /// </summary>
    public class AppAnalyzeHandler : IDisposable
    {
        /// <summary>
        /// Passed to the native tracker when initialize creates it; nothing in this class assigns
        /// it, so it keeps its default of false.
        /// </summary>
        private bool bDebugMode;
        /// <summary>
        /// Set once Dispose(bool) has run, so a second Dispose or the finalizer returns without
        /// removing the tracker again.
        /// </summary>
        protected bool Disposed { get; set; }
        /// <summary>
        /// Handle to the native service; IntPtr.Zero means initialize has not succeeded or Dispose
        /// has run, and every public method checks it before any native call.
        /// </summary>
        private IntPtr serviceManager = IntPtr.Zero;
        /// <summary>
        /// Passed with measurementid when the shared tracker is created in initialize.
        /// </summary>
        private string apisecret = "YOUR_API_SECRET";
        /// <summary>
        /// Also used as the key for the tracker in setOptout and in Dispose, so it must stay the
        /// same value that initialize registered.
        /// </summary>
        private string measurementid = "YOUR_MEASUREMENT_ID";
        /// <summary>
        /// Sent empty when the tracker is created.
        /// </summary>
        private string userid = string.Empty;


        /// <summary>
        /// Each field holds one builder for one event name and is kept between setParam calls, so
        /// several values gather into one event. CreatePrameterBuilderHandler creates the builder
        /// on first use, and DeletePrameterBuilderHandler frees it and sets the field back to
        /// IntPtr.Zero after each send.
        /// </summary>
        IntPtr printSetting_ParameterBuilder = IntPtr.Zero;
        IntPtr inputData_parameterBuilder = IntPtr.Zero;
        IntPtr error_parameterBuilder = IntPtr.Zero;
        IntPtr printCancel_parameterBuilder = IntPtr.Zero;
        IntPtr updateNotifications_parameterBuilder = IntPtr.Zero;
        IntPtr removeHistory_parameterBuilder = IntPtr.Zero;
        IntPtr saveProjectfile_parameterBuilder = IntPtr.Zero;
        IntPtr addFavorite_parameterBuilder = IntPtr.Zero;
        IntPtr downloadSpeed_parameterBuilder = IntPtr.Zero;
        IntPtr fileLoad_parameterBuilder = IntPtr.Zero;
        IntPtr createJob_parameterBuilder = IntPtr.Zero;
        IntPtr changePrinter_parameterBuilder = IntPtr.Zero;
        IntPtr pageView_parameterBuilder = IntPtr.Zero;
        IntPtr appShutdown_parameterBuilder = IntPtr.Zero;
        /// <summary>
        /// Builder for user properties, reached through the fixed name "UserProperty" rather than
        /// an event name.
        /// </summary>
        IntPtr userProperty_ParameterBuilder = IntPtr.Zero;
        /// <summary>
        /// Tracker returned by initialize; sendScreenView and sendParameters send their nodes
        /// through it.
        /// </summary>
        IntPtr tracker_common = IntPtr.Zero;

        /// <summary>
        /// Initialize the analytics system handler.
        /// </summary>
        public void initialize()
        {
            Logger.WriteLineFunctionStart();
            //get the api, and register the tracker
            serviceManager = NativeMethods.GAAPI_GetIServiceManager();
            // If the native service can't be obtained, no tracker is created and all other public
            // methods return false or do nothing.
            if (serviceManager == IntPtr.Zero)
            {
                Logger.WriteLineFunctionEnd();
                return;
            }

            // Passed with the version to the native initialize call; installerId and the last
            // argument are passed as null.
            string appName = "Easy-Layout Editor";
            string installerId = null;
            // Reads the version resource of the file the executing assembly was loaded from.
            System.Diagnostics.FileVersionInfo myFileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string appVersion = string.Format("{0}.{1}.{2}", myFileVersionInfo.FileMajorPart, myFileVersionInfo.FileMinorPart, myFileVersionInfo.FileBuildPart);
            Logger.WriteLine(string.Format("##AppVersion: {0}", appVersion));
            // Runs before the tracker is created on the same manager handle, using the local
            // storage path from AppAnalyzeDefine.
            NativeMethods.GAAPI_IsvmInitialize(
                serviceManager,
                AppAnalyzeDefine.APConfigDefine.AP_LOCAL_STORAGE_PATH,
                appName,
                installerId,
                appVersion,
                null);

            // The tracker handle is kept in tracker_common for every later send.
            tracker_common = NativeMethods.GAAPI_IsvmNewTracker(
                serviceManager,
                apisecret,
                measurementid,
                userid,
                bDebugMode);
            // set timer interval
            NativeMethods.GAAPI_IsvmSetDispatchInterval(serviceManager, 10);
            Logger.WriteLineFunctionEnd();
        }
        /// <summary>
        /// Sets the opt-out state of the tracker.
        /// </summary>
        /// <param name="optoutFlag">Opt-out flag</param>
        public void setOptout(bool optoutFlag)
        {
            if (serviceManager == IntPtr.Zero)
            {
                return;
            }
            // The stored state is read, but the value finally sent is always optoutFlag, because a
            // differing value is replaced before the set call.
            bool currentStatus = NativeMethods.GAAPI_IsvmGetOptOut(serviceManager);
            if (currentStatus != optoutFlag)
            {
                currentStatus = optoutFlag;
            }
            // Applies the flag to the tracker identified by measurementid.
            NativeMethods.GAAPI_IsvmSetOptOutSpecifyTracker(serviceManager, currentStatus, measurementid);
        }

        /// <summary>
        /// true -> EULA agreed
        /// false -> EULA not confirmed
        /// </summary>
        /// <param name="flag">EULA flag</param>
        public void setLicenseAgreement(bool flag)
        {
            if (serviceManager == IntPtr.Zero)
            {
                return;
            }
            // The agreement state is read, but the value sent is always flag, for the same reason
            // as in setOptout.
            bool licenseAgreement = NativeMethods.GAAPI_IsvmGetLicenseAgreement(serviceManager);
            if (licenseAgreement != flag)
            {
                licenseAgreement = flag;
            }
            NativeMethods.GAAPI_IsvmSetLicenseAgreement(serviceManager, licenseAgreement);

        }

        /// <summary>
        /// send screen view
        /// </summary>
        /// <param name="screenName">screen name</param>
        /// <returns></returns>
        public bool sendScreenView(string screenName)
        {
            if (serviceManager == IntPtr.Zero)
            {
                return false;
            }
            // Null or empty screen names are rejected before any native object is created.
            if (string.IsNullOrEmpty(screenName))
            {
                return false;
            }
            // The screen class is sent empty, so only the name identifies the screen.
            string screenClass = string.Empty;
            IntPtr bilderHandle = NativeMethods.GAAPI_CreateScreenViewBuilder(screenName, screenClass);
            // The one-off builder is built into a node, sent through the shared tracker and
            // dispatched at once rather than waiting for the timed dispatch. The builder is
            // deleted only after the send.
            IntPtr hit = NativeMethods.GAAPI_DbBuild(bilderHandle);
            bool ret = NativeMethods.GAAPI_TrackerSend(tracker_common, hit, IntPtr.Zero);
            NativeMethods.GAAPI_IsvmDispatch(serviceManager);
            NativeMethods.GAAPI_DeleteScreenViewBuilder(bilderHandle);
            // Returns the tracker's send result; the dispatch outcome is not reported.
            return ret;
        }


        /// <summary>
        /// set string parameter
        /// </summary>
        /// <param name="name">UIname</param>
        /// <param name="key">key</param>
        /// <param name="strparam">parameter</param>
        /// <returns></returns>
        public bool setParamString(string name, string key, string strparam)
        {
            if (serviceManager == IntPtr.Zero)
            {
                return false;
            }
            // Gets the stored builder for this name, or creates one, so values from several
            // setParam calls end up in the same event. An unknown name gives IntPtr.Zero, which is
            // passed to the setter as is.
            IntPtr parambuilder = CreatePrameterBuilderHandler(name);
            NativeMethods.GAAPI_PbSetParamString(parambuilder, key, strparam);
            // True whenever the manager exists; the native setter's outcome isn't checked.
            return true;
        }

        /// <summary>
        /// set number parameter
        /// </summary>
        /// <param name="name">UIname</param>
        /// <param name="key">key</param>
        /// <param name="iparam">param</param>
        /// <returns></returns>
        public bool setParamNumber(string name, string key, long iparam)
        {
            if (serviceManager == IntPtr.Zero)
            {
                return false;
            }
            IntPtr parambuilder = CreatePrameterBuilderHandler(name);
            // The long is reinterpreted as unsigned, so -1 is passed as 18446744073709551615. The
            // native setter takes the value by reference, hence the local copy.
            ulong tmpVal = (ulong)iparam;
            NativeMethods.GAAPI_PbSetParamNumber(parambuilder, key, ref tmpVal);
            return true;
        }

        /// <summary>
        /// set bool parameter
        /// </summary>
        /// <param name="name">UIname</param>
        /// <param name="key">key</param>
        /// <param name="bparam">bool value</param>
        /// <returns></returns>
        public bool setParamBool(string name, string key, bool bparam)
        {
            if (serviceManager == IntPtr.Zero)
            {
                return false;
            }
            IntPtr parambuilder = CreatePrameterBuilderHandler(name);
            // A local copy is passed because the native setter takes the value by reference.
            bool tmpVal = bparam;
            NativeMethods.GAAPI_PbSetParamBoolean(parambuilder, key, ref tmpVal);
            return true;
        }

        /// <summary>
        /// this function call to track the ui and its parameters
        /// this function must be called after call the set param function before
        /// </summary>
        /// <param name="name">the ui name</param>
        /// <returns>true is success</returns>
        public bool sendParameters(string name)
        {
            if (serviceManager == IntPtr.Zero)
            {
                return false;
            }

            // convert the parameter to nodes
            IntPtr paramBuilderHandle = CreatePrameterBuilderHandler(name);
            // Builds a node from the builder that the setParam calls filled for this name, sends
            // it through the shared tracker and dispatches right away. Afterwards the builder is
            // deleted, so the next setParam for this name starts a fresh event. With no prior
            // setParam, a new empty builder is created and built; an unknown name passes
            // IntPtr.Zero along.
            System.IntPtr node = NativeMethods.GAAPI_DbBuild(paramBuilderHandle);

            // send the param
            NativeMethods.GAAPI_TrackerSend(tracker_common, node, IntPtr.Zero);

            // dispatch the ga system(send to our server)
            NativeMethods.GAAPI_IsvmDispatch(serviceManager);

            //delete parameter builder
            DeletePrameterBuilderHandler(name);
            // True once the manager exists; unlike sendScreenView, the tracker's send result is
            // not returned.
            return true;
        }

        /// <summary>
        /// set the user properties collected by the set param functions
        /// this function must be called after call the set param function before
        /// </summary>
        /// <returns>true is success</returns>
        public bool sendUserProperties()
        {
            if (serviceManager == IntPtr.Zero)
            {
                return false;
            }

            // convert the parameter to nodes
            IntPtr paramBuilderHandle = CreatePrameterBuilderHandler("UserProperty");
            // Uses the same builder mechanism under the fixed name "UserProperty", but the built
            // node goes to the service manager, not the tracker, and no dispatch is made here. The
            // builder is freed afterwards.
            System.IntPtr node = NativeMethods.GAAPI_DbBuild(paramBuilderHandle);

            // send the user properties
            NativeMethods.GAAPI_IsvmSetUserproperties(serviceManager, node);

            //delete set user properties
            DeletePrameterBuilderHandler("UserProperty");
            // True whenever the manager exists; the result of setting the properties isn't
            // checked.
            return true;


        }

        /// <summary>
        /// get region
        /// </summary>
        /// <param name="region"></param>
        /// <returns></returns>
        public bool getRegion(StringBuilder region)
        {
            if (serviceManager == IntPtr.Zero)
            {
                return false;
            }

            // The caller's StringBuilder is handed to the native call, and the native result is
            // returned unchanged.
            return NativeMethods.GAAPI_IsvmGetRegion(serviceManager, region);
        }

        /// <summary>
        /// Dispatch whe exit app to send analysis information
        /// </summary>
        public bool Dispatch()
        {
            if (serviceManager == IntPtr.Zero)
            {
                return false;
            }
            // Sends queued data at once instead of waiting for the dispatch interval set in
            // initialize.
            NativeMethods.GAAPI_IsvmDispatch(serviceManager);
            return true;
        }

        #region Hit types

        /// <summary>
        /// The finalizer goes through the same path as Dispose, which removes the tracker only if
        /// the manager is still set.
        /// </summary>
        ~AppAnalyzeHandler()
        {
            Dispose(true);
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization keeps the finalizer from entering Dispose(bool) again; the
            // Disposed flag would also stop it.
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Create parameter builder handle.
        /// </summary>
        /// <param name="name">UI name.</param>
        /// <returns>parameter builder handle.</returns>
        private IntPtr CreatePrameterBuilderHandler(string name)
        {
            // Stays IntPtr.Zero for names the switch does not know. Known names reuse their stored
            // builder or create and store one on first use.
            IntPtr paramBuilderHandle = IntPtr.Zero;
            switch (name)
            {
                // Calling setParamString("print_setting", ...) and then
                // setParamNumber("print_setting", ...) both reach this case and get the same
                // stored handle until sendParameters deletes it.
                case "print_setting":
                    if (printSetting_ParameterBuilder == IntPtr.Zero)
                        printSetting_ParameterBuilder = NativeMethods.GAAPI_CreateParameterBuilder();
                    paramBuilderHandle = printSetting_ParameterBuilder;
                    break;

                case "input_data":
                    if (inputData_parameterBuilder == IntPtr.Zero)
                        inputData_parameterBuilder = NativeMethods.GAAPI_CreateParameterBuilder();
                    paramBuilderHandle = inputData_parameterBuilder;
                    break;

                case "error_message":
                    if (error_parameterBuilder == IntPtr.Zero)
                        error_parameterBuilder = NativeMethods.GAAPI_CreateParameterBuilder();
                    paramBuilderHandle = error_parameterBuilder;
                    break;
                case "print_cancel":
                    if (printCancel_parameterBuilder == IntPtr.Zero)
                        printCancel_parameterBuilder = NativeMethods.GAAPI_CreateParameterBuilder();
                    paramBuilderHandle = printCancel_parameterBuilder;
                    break;
                case "update_notifications":
                    if (updateNotifications_parameterBuilder == IntPtr.Zero)
                        updateNotifications_parameterBuilder = NativeMethods.GAAPI_CreateParameterBuilder();
                    paramBuilderHandle = updateNotifications_parameterBuilder;
                    break;
                case "remove_history":
                    if (removeHistory_parameterBuilder == IntPtr.Zero)
                        removeHistory_parameterBuilder = NativeMethods.GAAPI_CreateParameterBuilder();
                    paramBuilderHandle = removeHistory_parameterBuilder;
                    break;
                case "save_projectfile":
                    if (saveProjectfile_parameterBuilder == IntPtr.Zero)
                        saveProjectfile_parameterBuilder = NativeMethods.GAAPI_CreateParameterBuilder();
                    paramBuilderHandle = saveProjectfile_parameterBuilder;
                    break;
                case "add_favorite":
                    if (addFavorite_parameterBuilder == IntPtr.Zero)
                        addFavorite_parameterBuilder = NativeMethods.GAAPI_CreateParameterBuilder();
                    paramBuilderHandle = addFavorite_parameterBuilder;
                    break;
                case "rmds_download_speed":
                    if (downloadSpeed_parameterBuilder == IntPtr.Zero)
                        downloadSpeed_parameterBuilder = NativeMethods.GAAPI_CreateParameterBuilder();
                    paramBuilderHandle = downloadSpeed_parameterBuilder;
                    break;
                case "file_load":
                    if (fileLoad_parameterBuilder == IntPtr.Zero)
                        fileLoad_parameterBuilder = NativeMethods.GAAPI_CreateParameterBuilder();
                    paramBuilderHandle = fileLoad_parameterBuilder;
                    break;
                case "create_job":
                    if (createJob_parameterBuilder == IntPtr.Zero)
                        createJob_parameterBuilder = NativeMethods.GAAPI_CreateParameterBuilder();
                    paramBuilderHandle = createJob_parameterBuilder;
                    break;
                case "change_printer":
                    if (changePrinter_parameterBuilder == IntPtr.Zero)
                        changePrinter_parameterBuilder = NativeMethods.GAAPI_CreateParameterBuilder();
                    paramBuilderHandle = changePrinter_parameterBuilder;
                    break;
                case "app_shutdown":
                    if (appShutdown_parameterBuilder == IntPtr.Zero)
                        appShutdown_parameterBuilder = NativeMethods.GAAPI_CreateParameterBuilder();
                    paramBuilderHandle = appShutdown_parameterBuilder;
                    break;
                // Not an event name: sendUserProperties uses it to collect user properties.
                case "UserProperty":
                    if (userProperty_ParameterBuilder == IntPtr.Zero)
                        userProperty_ParameterBuilder = NativeMethods.GAAPI_CreateParameterBuilder();
                    paramBuilderHandle = userProperty_ParameterBuilder;
                    break;
                default:
                    return paramBuilderHandle;
            }
            // Reached only when a known case's native create call returned IntPtr.Zero. The handle
            // from this second call is returned without being stored, so the next call for that
            // name creates another.
            if (paramBuilderHandle == IntPtr.Zero)
            {
                paramBuilderHandle = NativeMethods.GAAPI_CreateParameterBuilder();
            }
            return paramBuilderHandle;
        }


        /// <summary>
        /// Delete the parameter builder handle which created in CreatePrameterBuilderHandler
        /// </summary>
        /// <param name="name">UI name.</param>
        private void DeletePrameterBuilderHandler(string name)
        {
            // Frees the native builder and resets its field to IntPtr.Zero, so
            // CreatePrameterBuilderHandler allocates a new one next time. It does nothing for a
            // name whose builder was never created or for an unknown name.
            switch (name)
            {
                case "print_setting":
                    if (printSetting_ParameterBuilder != IntPtr.Zero)
                    {
                        NativeMethods.GAAPI_DeleteParameterBuilder(printSetting_ParameterBuilder);
                        printSetting_ParameterBuilder = IntPtr.Zero;
                    }
                    return;

                case "input_data":
                    if (inputData_parameterBuilder != IntPtr.Zero)
                    {
                        NativeMethods.GAAPI_DeleteParameterBuilder(inputData_parameterBuilder);
                        inputData_parameterBuilder = IntPtr.Zero;
                    }
                    return;

                case "error_message":
                    if (error_parameterBuilder != IntPtr.Zero)
                    {
                        NativeMethods.GAAPI_DeleteParameterBuilder(error_parameterBuilder);
                        error_parameterBuilder = IntPtr.Zero;
                    }
                    return;
                case "print_cancel":
                    if (printCancel_parameterBuilder != IntPtr.Zero)
                    {
                        NativeMethods.GAAPI_DeleteParameterBuilder(printCancel_parameterBuilder);
                        printCancel_parameterBuilder = IntPtr.Zero;
                    }
                    return;
                case "update_notifications":
                    if (updateNotifications_parameterBuilder != IntPtr.Zero)
                    {
                        NativeMethods.GAAPI_DeleteParameterBuilder(updateNotifications_parameterBuilder);
                        updateNotifications_parameterBuilder = IntPtr.Zero;
                    }
                    return;
                case "remove_history":
                    if (removeHistory_parameterBuilder != IntPtr.Zero)
                    {
                        NativeMethods.GAAPI_DeleteParameterBuilder(removeHistory_parameterBuilder);
                        removeHistory_parameterBuilder = IntPtr.Zero;
                    }
                    return;
                case "save_projectfile":
                    if (saveProjectfile_parameterBuilder != IntPtr.Zero)
                    {
                        NativeMethods.GAAPI_DeleteParameterBuilder(saveProjectfile_parameterBuilder);
                        saveProjectfile_parameterBuilder = IntPtr.Zero;
                    }
                    return;
                case "add_favorite":
                    if (addFavorite_parameterBuilder != IntPtr.Zero)
                    {
                        NativeMethods.GAAPI_DeleteParameterBuilder(addFavorite_parameterBuilder);
                        addFavorite_parameterBuilder = IntPtr.Zero;
                    }
                    return;
                case "rmds_download_speed":
                    if (downloadSpeed_parameterBuilder != IntPtr.Zero)
                    {
                        NativeMethods.GAAPI_DeleteParameterBuilder(downloadSpeed_parameterBuilder);
                        downloadSpeed_parameterBuilder = IntPtr.Zero;
                    }
                    return;
                case "file_load":
                    if (fileLoad_parameterBuilder != IntPtr.Zero)
                    {
                        NativeMethods.GAAPI_DeleteParameterBuilder(fileLoad_parameterBuilder);
                        fileLoad_parameterBuilder = IntPtr.Zero;
                    }
                    return;
                case "create_job":
                    if (createJob_parameterBuilder != IntPtr.Zero)
                    {
                        NativeMethods.GAAPI_DeleteParameterBuilder(createJob_parameterBuilder);
                        createJob_parameterBuilder = IntPtr.Zero;
                    }
                    return;
                case "change_printer":
                    if (changePrinter_parameterBuilder != IntPtr.Zero)
                    {
                        NativeMethods.GAAPI_DeleteParameterBuilder(changePrinter_parameterBuilder);
                        changePrinter_parameterBuilder = IntPtr.Zero;
                    }
                    return;
                case "app_shutdown":
                    if (appShutdown_parameterBuilder != IntPtr.Zero)
                    {
                        NativeMethods.GAAPI_DeleteParameterBuilder(appShutdown_parameterBuilder);
                        appShutdown_parameterBuilder = IntPtr.Zero;
                    }
                    return;
                case "UserProperty":
                    if (userProperty_ParameterBuilder != IntPtr.Zero)
                    {
                        NativeMethods.GAAPI_DeleteParameterBuilder(userProperty_ParameterBuilder);
                        userProperty_ParameterBuilder = IntPtr.Zero;
                    }
                    return;
                default:
                    break;
            }
        }

        /// <summary>
        /// Removes the tracker by measurementid and zeroes the manager, so afterwards every public
        /// method returns false or does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated calls harmless.
            if (this.Disposed)
            {
                return;
            }

            if (disposing)
            {
                if (serviceManager != IntPtr.Zero)
                {
                    NativeMethods.GAAPI_IsvmRemoveTracker(serviceManager, measurementid);
                    serviceManager = IntPtr.Zero;
                }
            }

            // Set even when disposing is false, so a later call won't attempt tracker removal.
            this.Disposed = true;
        }
        #endregion
    }
}
