/*
 * Builds the cut-sheet editing model for a mode after preparing the shared print settings from
 * that mode's stored setting. Opening from a file, favourite or history only flags that setting as
 * loaded. Any other transition rewrites the ticket and layout settings on the shared
 * PrintSettingInfo, from the saved copy or from factory defaults. The model is then built around
 * that same object, so the settings step must come first.
 */
using System;
using Canon.IJ.PrinterExtensionLibrary;
using Elp.ALM;
using Elp.Config;
using Elp.Config.ELEFile;
using Elp.Defines;
using Elp.OperationModels.CutSheet;

namespace Elp.OperationModels.Factory
{
    public class ModeModelFactory
    {
#region Methods
        public ModeModelBase CreateModeModel(EnumModeType modeType, ConfigManagement configMng, ELEFileInfo eleFileInfo, ELEHistoryFileInfo historyFileInfo, TransitionMode transitionMode)
        {
            ModeModelBase modeModelBase = null;
            PrintSettingInfo printSetting = configMng.PrintSettingInfo;
            ALMSettingInfo almSetting = configMng.ALMSettingInfo;
            ModelSetting ms = printSetting.GetModelSetting(modeType);

            // A mode with no stored setting gives null rather than an exception, so callers must
            // check the result.
            if (ms == null)
            {
                return modeModelBase;
            }
            if (transitionMode == TransitionMode.FileOpen || transitionMode == TransitionMode.Favorite || transitionMode == TransitionMode.History)
            {
                ms.IsDefaultSettingLoaded = true;
            }
            else
            {
                if (ms.IsDefaultSettingLoaded)
                {
                    printSetting.ELPInfo = new ELPSettingInfo(ms.ElpInfo);
                    printSetting.CPPT.CurrentPrintTicketXml = ms.CpptXml;
                    // The validated form of the restored ticket, not the raw XML, is what gets
                    // committed.
                    printSetting.CPPT.Commit(printSetting.CPPT.Validate());
                }
                else
                {
                    printSetting.CPPT.Commit(printSetting.CPPT.GetFactoryDefaultPrintTicket());
                    printSetting.ELPInfo = new ELPSettingInfo();
                }
            }
            switch (modeType)
            {
                case EnumModeType.PictureDocument:
                    modeModelBase = new PicDocCutSheetModel(printSetting, almSetting, eleFileInfo, historyFileInfo, ms);
                    break;

                case EnumModeType.FreeLayout:
                    modeModelBase = new FreeLayoutCutSheetModel(printSetting, almSetting, eleFileInfo, historyFileInfo, ms);
                    break;

                case EnumModeType.Poster:
                    modeModelBase = new PosterCutSheetModel(printSetting, almSetting, configMng.StartFromAPP, eleFileInfo, historyFileInfo, ms);
                    break;

                default:
                    // This is reached only when a setting exists for the mode; an unsupported mode
                    // without one has already returned null.
                    throw new ArgumentException("modeType");
            }
            return modeModelBase;
        }
#endregion
    }
}
