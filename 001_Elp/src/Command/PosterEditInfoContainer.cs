using Elp.Config;

namespace Elp.Command
{
    /// <summary>
    /// いわゆるCS構造体のポスター版
    /// </summary>
    public class PosterEditInfoContainer : EditInfoContainer
    {
        #region ObjectProperty
        /// <summary>
        /// 移動前ポスター グルー幅
        /// </summary>
        public double SrcPixelGlueWidth { get; set; }

        /// <summary>
        /// 移動後ポスター グルー幅
        /// </summary>
        public double DstPixelGlueWidth { get; set; }

        /// <summary>
        /// 移動前ポスター 分割行数
        /// </summary>
        public int SrcSplitRowCount { get; set; }

        /// <summary>
        /// 移動前ポスター 分割列数
        /// </summary>
        public int SrcSplitColumnCount { get; set; }

        /// <summary>
        /// 移動後ポスター 分割行数
        /// </summary>
        public int DstSplitRowCount { get; set; }

        /// <summary>
        /// 移動後ポスター 分割列数
        /// </summary>
        public int DstSplitColumnCount { get; set; }


        	#endregion
    }
}
