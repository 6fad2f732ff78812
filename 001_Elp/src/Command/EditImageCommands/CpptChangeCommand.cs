/*
 * Applies a list of CPPT element changes forward or back. The constructor keeps the snapshot
 * container's element list. DoDetail writes each element's DstOptionValue and UndoDetail each
 * element's SrcOptionValue, both through OverwriteCPPT, which compares each value with the current
 * display name before writing.
 */
using System.Collections.Generic;
using Elp.Pages;
using Elp.Config;
using System.Windows;

namespace Elp.Command.EditImageCommands
{
    #region 単項目とCPPTを同時に変更するコマンドのベースクラス

    public class CpptChangeCommand : OperationCommandBase
    {
        // コンストラクタ
        public CpptChangeCommand(EditSnapShot snapShot) : base(snapShot) 
        {
            // The null-conditional access leaves the list null when the snapshot or its container
            // is null.
            this.CpptElementList = snapShot?.EditContainer?.CpptElementList;
        }
        // プロパティ、メンバー変数
        public List<CpptElement> CpptElementList;// CPPT変更情報リスト

        // 「やり直し」処理
        protected override void DoDetail(EditSnapShot snapShot)
        {
            this.OverwriteCPPT(snapShot?.DoParam, snapShot?.EditContainer, false);
        }

        // 「元に戻す」処理
        protected override void UndoDetail(EditSnapShot snapShot)
        {
            this.OverwriteCPPT(snapShot?.DoParam, snapShot?.EditContainer, true);
        }

        // CPPT上書き
        protected void OverwriteCPPT(object doParam, EditInfoContainer container, bool isUndo)
        {
            if (container?.CPPT == null) return;
            if (container.CpptElementList == null) return;

            var isAlreadyChanged = false;
            // Example with three elements where only the first differs from the current value: the
            // first is written with isLastElement false, and the second is skipped. The third is
            // written anyway with isLastElement true, because an earlier write happened. When no
            // value differs, nothing is written.
            for (int i = 0; i < container.CpptElementList.Count; i++)
            {
                // 変更対象CPPTの要素名・オプション名を抽出
                var element = container.CpptElementList[i];
                var elementName = element.ElementName;
                var optionValue = (isUndo) ? element.SrcOptionValue : element.DstOptionValue;
                var isLastElement = (i + 1 == container.CpptElementList.Count);

                // オプション設定を変更する
                var current = CpptOperations.GetCurrentDispName(container.CPPT, elementName);
                // 「同じ値がすでに設定されている」or「Nupシ設定時に上書きして同値にされている」
                if ((!optionValue.Equals(current)) || (isAlreadyChanged && isLastElement))
                {
                    CpptOperations.SetElementSelectOption(container.CPPT, elementName, optionValue, null, isLastElement);
                    isAlreadyChanged = true;
                }
            }
        }

    }
    #endregion
}
