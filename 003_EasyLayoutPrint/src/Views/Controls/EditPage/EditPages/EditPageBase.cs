/*
 * Declares three abstract edit-page bases, one each for free layout, photo documents and posters,
 * which differ only in their default style key.
 */
using System.Windows;

namespace EasyLayoutPrint.Views.Controls.EditPage.EditPages
{
    /// <summary>
    /// 自由レイアウトの、EditPageの基底クラスです。
    /// </summary>
    public abstract class FreeLayoutEditPageBase : EditPageBase
    {
        /// <summary>
        /// Overriding DefaultStyleKey makes WPF look up an implicit style keyed by this type,
        /// usually from the theme dictionary, so each page family can have its own template; the
        /// other two bases do the same for their own types.
        /// </summary>
        static FreeLayoutEditPageBase()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FreeLayoutEditPageBase), new FrameworkPropertyMetadata(typeof(FreeLayoutEditPageBase)));
        }
    }

    /// <summary>
    /// 写真付き文書印刷のEditPageの基底クラスです。
    /// </summary>
    public abstract class PicDocEditPageBase : EditPageBase
    {
        static PicDocEditPageBase()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PicDocEditPageBase), new FrameworkPropertyMetadata(typeof(PicDocEditPageBase)));
        }
    }

    /// <summary>
    /// ポスター印刷のEditPageの基底クラスです。
    /// </summary>
    public abstract class PosterEditPageBase : EditPageBase
    {
        static PosterEditPageBase()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PosterEditPageBase), new FrameworkPropertyMetadata(typeof(PosterEditPageBase)));
        }
    }
}
