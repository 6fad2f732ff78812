/*
 * Handles the usage-data consent dialog: each button sets the opt-out flag and the license
 * agreement flag to opposite values through MainModel, with the opt-out call always first.
 */
namespace EasyLayoutPrint.ViewModels.ModalWindowViewModels
{
    public class PrivacySettingsWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// The model that receives both consent calls; it is set once in the constructor.
        /// </summary>
        private Elp.MainModel mainModel;
        
        /// <summary>
        /// 同意 コマンド
        /// </summary>
        public System.Windows.Input.ICommand AgreeCommand { get; private set; }

        /// <summary>
        /// 非同意 コマンド
        /// </summary>
        public System.Windows.Input.ICommand DisAgreeCommand { get; private set; }

        public PrivacySettingsWindowViewModel(Elp.MainModel mainModel) : base()
        {
            this.mainModel = mainModel;

            AgreeCommand = new DelegateCommand(ClickedAgreeButton);
            DisAgreeCommand = new DelegateCommand(ClickedDisAgreeButton);
        }

        /// <summary>
        /// 同意を押下したときの処理
        /// </summary>
        /// <param name="sender"></param>
        private void ClickedAgreeButton(object sender)
        {
            // Agreeing clears opt-out and records agreement.
            mainModel.OnAPSetOptOut(false);
            mainModel.OnAPSetLicenseAgreement(true);
        }

        /// <summary>
        /// 非同意を押下したときの処理
        /// </summary>
        /// <param name="sender"></param>
        private void ClickedDisAgreeButton(object sender)
        {
            // Declining sets opt-out and records no agreement, the mirror image of agreeing.
            mainModel.OnAPSetOptOut(true);
            mainModel.OnAPSetLicenseAgreement(false);
        }
    }
}
