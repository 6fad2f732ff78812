/*
 * Pairs an untyped command parameter with the EditInfoContainer describing the edit, and fixes
 * both at construction. The DoParam properties pass reads straight through to the container with
 * no null check, so they work only when a container was supplied. OperationManager reads them from
 * the first snapshot of the top command.
 */
using System;

namespace Elp.Command
{
	/// <summary>
	///Edit用解析機能パラメータ保存用クラス
	/// </summary>
	public class EditSnapShot
    {
        public EditSnapShot(object doParam, EditInfoContainer editInf)
        {
            DoParam = doParam;
            EditContainer = editInf;
        }

        public object DoParam { get; private set; }

        public EditInfoContainer EditContainer { get; private set; }

        public object DoParamTarget
        {
            get { return EditContainer.Target; }
        }

        public int DoParamIndex
        {
            get { return EditContainer.Index; }
        }

        public string DoParamEditElemName
        {
            get { return EditContainer.SrcCpptElementName; }
        }

        public string DoParamEditOptName
        {
            get { return EditContainer.SrcCpptOptionName; }
        }

		public string DoParamEditDstOptName
		{
			get { return EditContainer.DstCpptOptionName; }
		}

		public bool DoParamIsAuto
		{
			get { return EditContainer.SrcIsAuto; }
		}

		public bool DoParamIsDstAuto
		{
			get { return EditContainer.DstIsAuto; }
		}
	}
}
