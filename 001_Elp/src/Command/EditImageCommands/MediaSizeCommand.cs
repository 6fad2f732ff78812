/*
 * Sets the paper size in the CPPT settings and resizes every physical page and its elements to
 * match, both when applying and when undoing a media change. DoDetail passes the destination size
 * name and custom dimensions to the shared MediaSize method, and UndoDetail passes the source
 * ones, so the same code runs in both directions. Custom sizes arrive in micrometres and are
 * written to the settings before they are converted to pixels. Named sizes are looked up directly,
 * and landscape orientation swaps width and height before the pages are updated.
 */
using Elp.Config;
using Elp.Defines;
using Elp.Pages;
using Elp.Util;
using System.Linq;
using System.Windows;

namespace Elp.Command.EditImageCommands
{
    /// <summary>
    /// SourceやMediaTypeを更新したときに、ページサイズを更新する
    /// command class
    /// </summary>
    /// <seealso cref="Elp.Command.EditImageCommands.OperationCommandBase" />
    public class MediaSizeCommand : OperationCommandBase
    {
        /// <summary>
        /// These are copies of the edit container's values taken at construction; DoDetail and
        /// UndoDetail read the container directly.
        /// </summary>
        public string SrcMediaSize;
        public string DstMediaSize;

        public int SrcCustomMediaSizeWidth;
        public int DstCustomMediaSizeWidth;
        public int SrcCustomMediaSizeHeight;
        public int DstCustomMediaSizeHeight;

        public double SrcPixelGlueWidth;

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaSizeCommand"/> class.
        /// </summary>
        /// <param name="snapShot">The snap shot.</param>
        public MediaSizeCommand(EditSnapShot snapShot) :
            base(snapShot)
        {
            EditInfoContainer edit = snapShot.EditContainer;
            SrcMediaSize = edit.SrcMediaSize;
            DstMediaSize = edit.DstMediaSize;

            SrcCustomMediaSizeWidth = edit.SrcCustomMediaSizeWidth;
            DstCustomMediaSizeWidth = edit.DstCustomMediaSizeWidth;
            // The container's Length values feed the Height fields.
            SrcCustomMediaSizeHeight = edit.SrcCustomMediaSizeLength;
            DstCustomMediaSizeHeight = edit.DstCustomMediaSizeLength;

            SrcPixelGlueWidth = edit.ElpSettingInfo.PixelGlueWidth;
        }

        /// <summary>
        /// Dos the detail.
        /// </summary>
        /// <param name="snapShot">The snap shot.</param>
        protected override void DoDetail(EditSnapShot snapShot)
        {
            object param = snapShot.DoParam;
            EditInfoContainer edit = snapShot.EditContainer;
            // Without a PageInfo parameter or a container, nothing changes in either direction.
            if (param == null || edit == null) return;

            MediaSize((PageInfo)param, edit,
                edit.DstMediaSize,
                edit.DstCustomMediaSizeWidth, edit.DstCustomMediaSizeLength);
        }

        /// <summary>
        /// Uns the do detail.
        /// </summary>
        /// <param name="snapShot">The snap shot.</param>
        protected override void UndoDetail(EditSnapShot snapShot)
        {
            object param = snapShot.DoParam;
            EditInfoContainer edit = snapShot.EditContainer;
            if (param == null || edit == null) return;

            MediaSize((PageInfo)param, edit,
                edit.SrcMediaSize,
                edit.SrcCustomMediaSizeWidth, edit.SrcCustomMediaSizeLength);
        }

        /// <summary>
        /// Medias the size.
        /// </summary>
        /// <param name="pageInfo">The page information.</param>
        /// <param name="edit">The edit.</param>
        /// <param name="MediaSize">Size of the media.</param>
        /// <param name="customSizeWidth">Width of the custom size.</param>
        /// <param name="customSizeHeight">Height of the custom size.</param>
        protected void MediaSize(PageInfo pageInfo,
            EditInfoContainer edit,
            string MediaSize, int customSizeWidth, int customSizeHeight)
        {
            // 置き換えの場合、メディアタイプから引いたサイズに対して、物理ページのサイズを同じにする
            // 置き換えの場合、オブジェクトのサイズは基本的に変わらない
            string srcMediaSizeKeyName = CpptOperations
                .GetNameFromDispName(edit.CPPT, CPPTDefine.PAGE_MEDIA_SIZE, MediaSize);

            // The display name is turned into an option key and then selected, so later reads of
            // the width and height parameters see this size.
            CpptOperations.SetElementSelectOption(edit.CPPT,
                CPPTDefine.PAGE_MEDIA_SIZE, null, srcMediaSizeKeyName, true);

            double width = 0;   // pixel 
            double height = 0;  // pixel 

            // For a custom size, the printer width and height are written only where they differ
            // from the requested micrometre values.
            if (srcMediaSizeKeyName.Equals(CPPTDefine.OPTION_NAME_CUSTOM_MEDIA_SIZE))
            {
                // Note: customSizeHeight/WidthはmicroMeter!! pixelへは変換不要
                height = customSizeHeight;
                width = customSizeWidth;

                int printerWidth = CpptOperations.GetParameterValue(edit.CPPT, CPPTDefine.PAGE_MEDIA_SIZE_WIDTH);
                int printerHeight = CpptOperations.GetParameterValue(edit.CPPT, CPPTDefine.PAGE_MEDIA_SIZE_HEIGHT);
                if (printerWidth != width)
                {
                    CpptOperations.SetElementProperty(edit.CPPT,
                        CPPTDefine.PAGE_MEDIA_SIZE_WIDTH, (int)width, true);
                }

                if (printerHeight != height)
                {
                    CpptOperations.SetElementProperty(edit.CPPT,
                        CPPTDefine.PAGE_MEDIA_SIZE_HEIGHT, (int)height, true);
                }

                // 編集中でも保持しておく
                edit.ElpSettingInfo.MicrometerCustomWidth = width;
                edit.ElpSettingInfo.MicrometerCustomLength = height;

                // バインディング用に保持しつつ、上で更新に使うためpixe_lに変換しておく
                width = SizeUnitConvertUtil.ConvertToPixel(customSizeWidth, SizeUnitTypes.Micrometer);
                // From here on, width and height hold pixels for the page update, while the
                // settings keep the micrometre values.
                height = SizeUnitConvertUtil.ConvertToPixel(customSizeHeight, SizeUnitTypes.Micrometer);
            }
            else
            {
                // Named sizes come from the CPPT lookup by display name and are used without unit
                // conversion.
                Size size = edit.CPPT.GetMediaSize(MediaSize);
                height = size.Height;
                width = size.Width;
            }

            // 用紙方向追加対応
            string orientationStr = Config.CpptOperations.GetCurrentName(edit.CPPT, CPPTDefine.PAGE_ORIENTATION);
            // Landscape swaps the two values, so a portrait size of 2480 by 3508 becomes 3508 wide
            // and 2480 high.
            if (orientationStr.Equals(CPPTDefine.PAGE_ORIENTATION_OPTION_NAME_L))
            {
                // 横長のPrintTicketへの値を入れ替える
                double temp = height; height = width; width = temp;
            }

            // Select followed by ToList is used only to run the lambda on each page. Only the
            // first print page's physical pages are resized, and every one of their elements gets
            // the new size, not only logical pages.
            pageInfo.PrintPageCollection[0].PhysicalPageCollection.Select(ppage =>
            {
                ppage.OrgHeight = height;   //pixel
                ppage.OrgWidth = width;     //pixel
                ppage.PageElementCollection.Select(pe =>
                {
                    // Borderless pages give their elements the full size; otherwise the printer
                    // margins are subtracted, so a height of 3508 with a vertical margin sum of
                    // 200 gives 3308.
                    if (edit.SrcIsBorderless)
                    {
                        pe.OrgHeight = height;
                        pe.OrgWidth = width;
                    }
                    else
                    {
                        pe.OrgHeight = (height - edit.PrinterMargin.SumVerticalThickness());
                        pe.OrgWidth = (width - edit.PrinterMargin.SumHorizontalThickness());
                    }

                    return pe;
                }).ToList();

                return ppage;
            }).ToList();
        }
    }
}
