/*
 * Changes one property of ELPSettingInfo by name, using reflection. Do applies the container's
 * DstOption, and Undo applies SrcOption. Redo uses the base default, which calls DoDetail.
 */
using Elp.Config;
using System;
using System.Reflection;
namespace Elp.Command.EditImageCommands
{
    /// <summary>
    /// Elp情報を変更するコマンドクラス
    /// </summary>
    public class ElpInfoChangeCommand : OperationCommandBase
    {
        public ElpInfoChangeCommand(EditSnapShot snapShot) : base(snapShot)
        {
            // Copied from the container at construction, and null when the snapshot or its
            // container is null.
            ElpElementName = snapShot?.EditContainer?.ElpElementName;
            EditInfo = snapShot?.EditContainer;
        }

        /// <summary>
        /// 編集対象のElpInfoプロパティ名
        /// </summary>
        public string ElpElementName { get; private set; }

        /// <summary>
        /// 変更前の値
        /// </summary>
        public object SrcOption { get; private set; }


        /// <summary>
        /// 変更後の値
        /// </summary>
        public object DstOption { get; private set; }

        /// <summary>
        /// 編集時の情報コンテナ
        /// </summary>
        public EditInfoContainer EditInfo { get; private set; }


        /// <summary>
        /// コマンドの Do 処理
        /// </summary>
        /// <param name="snapShot">スナップショット</param>
        protected override void DoDetail(EditSnapShot snapShot)
        {
            // Afterwards it records the container's SrcOption on the command. This line
            // dereferences the container directly, so a null snapshot throws here.
            SetElpOption(snapShot?.EditContainer, false);
            SrcOption = snapShot.EditContainer.SrcOption;
        }

        /// <summary>
        /// コマンドの Undo 処理
        /// </summary>
        /// <param name="snapShot">スナップショット</param>
        protected override void UndoDetail(EditSnapShot snapShot)
        {
            // Afterwards it records DstOption, the value that Do would apply again.
            SetElpOption(snapShot?.EditContainer, true);
            DstOption = snapShot.EditContainer.DstOption;
        }

        /// <summary>
        /// ELPのオプションを設定する。
        /// </summary>
        /// <param name="container">Elpの変更情報</param>
        /// <param name="isUndo">Undo処理かどうか</param>
        protected void SetElpOption(EditInfoContainer container, bool isUndo)
        {
            // If any of the four inputs is null, nothing changes, even when only the unused value
            // is missing.
            if (container?.ElpSettingInfo == null) return;
            if (container.DstOption == null) return;
            if (container.SrcOption == null) return;
            if (container.ElpElementName == null) return;

            object value = isUndo ? container.SrcOption : container.DstOption;
            SetProperty(container, value);
        }

        private void SetProperty(EditInfoContainer container, object newValue)
        {
            // Only a public instance property with exactly this name is found. The value is set
            // only when its runtime type equals the property type, so a boxed int is not set into
            // an int? or object property.
            PropertyInfo pInfo = typeof(ELPSettingInfo).GetProperty(container.ElpElementName);
            if (pInfo != null && pInfo.PropertyType.Equals(newValue.GetType()))
            {
                pInfo.SetValue(container.ElpSettingInfo, newValue);
            }
        }

    }
}
