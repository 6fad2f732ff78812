/*
 * A page element for a line, holding a border line type and a paper-saving flag; it has no
 * content, so LoadContent and UnloadContent do nothing. An instance can be copied from another one
 * or rebuilt from a RestoreInfo. GetRestoreInfo writes the values back under the same
 * property-name keys that the restoring constructor reads, so the two lists must change together
 * when a property is added.
 */
using Elp.Config;
using Elp.Defines;
using System.Windows;
using System.Windows.Media;

namespace Elp.Pages
{
	/// <summary>
	/// 線分情報です。
	/// </summary>
	public class LineInfo : PageElement, IRestorable
	{
		/// <summary>
		/// 線分情報 クラスのインスタンスを生成します。
		/// </summary>
		public LineInfo()
			: base()
		{
		}

		/// <summary>
		/// 線分情報 クラスのインスタンスを生成します。
		/// </summary>
		/// <param name="lineInfo">元になる線分情報です。</param>
		public LineInfo(LineInfo lineInfo)
			: base(lineInfo)
		{
			// The base copy constructor has already copied the geometry. It leaves FrameBorder at
			// CobNo and ObjectNum, RenderTransform and ZOrderIndex at their defaults, so only the
			// two line fields are added here.
			this.BorderLineType = lineInfo.BorderLineType;
			this.IsPaperSaving = lineInfo.IsPaperSaving;
		}

		/// <summary>
		/// 線分情報 クラスのインスタンスを生成します。
		/// </summary>
		public LineInfo(RestoreInfo info)
			: this()
		{
			this.BorderLineType = info.GetValue<BorderLineType>(nameof(BorderLineType), Defines.BorderLineType.CobNo);
			this.IsPaperSaving = info.GetValue<bool>(nameof(IsPaperSaving), false);

			// Clip is set before TrimRect because the Clip setter derives a TrimRect from its
			// corners; the stored TrimRect is then applied over it. A missing Clip yields null,
			// which the setter ignores, so the four-point array from the base constructor stays.
			this.Clip = info.GetValue<Point[]>(nameof(Clip), null);
			this.Matrix = info.GetValue<Transform>(nameof(Matrix), null);
			this.OrgHeight = info.GetValue<double>(nameof(OrgHeight), 0.0);
			this.OrgPageNum = info.GetValue<int>(nameof(OrgPageNum), 0);
			this.OrgWidth = info.GetValue<double>(nameof(OrgWidth), 0.0);
			// Points must come after OrgHeight, OrgPageNum and OrgWidth. Each of those setters
			// rebuilds Points as an upright rectangle at the current Left and Top, and would
			// otherwise overwrite the stored corners.
			this.Points = info.GetValue<Point[]>(nameof(Points), null);
			this.TrimRect = info.GetValue<Rect>(nameof(TrimRect), new Rect());
			this.FrameBorder = info.GetValue<Defines.FrameBorder>(nameof(FrameBorder), Defines.FrameBorder.CobNo);
			this.FrameRect = info.GetValue<Rect>(nameof(FrameRect), new Rect());
			this.ObjectNum = info.GetValue<int>(nameof(ObjectNum), 0);

			this.RenderTransform = info.GetValue<Transform>(nameof(RenderTransform), null);
			this.ViewScaleRate = info.GetValue<double>(nameof(ViewScaleRate), 0.0);
			this.ZOrderIndex = info.GetValue<int>(nameof(ZOrderIndex), 0);
		}

		/// <summary>
		/// 枠線種類を取得または設定します。
		/// </summary>
		public BorderLineType BorderLineType { get; set; }

		/// <summary>
		/// カット面を削る指定かどうか。
		/// </summary>
		public bool IsPaperSaving { get; set; }

		public override void LoadContent(bool useThumbnail = false, bool refresh = false, double viewScaleRate = 0)
		{
			//  無し
		}

		/// <summary>
		/// 画像の読み込みを解除します。
		/// </summary>
		public override void UnloadContent()
		{
			//  ここでは何もしません。
		}

		/// <summary>
		/// PageElement の RestoreInfo を取得します。
		/// </summary>
		/// <returns>PageElement の RestoreInfo を返します。</returns>
		public RestoreInfo GetRestoreInfo()
		{
			RestoreInfo result = new RestoreInfo(nameof(LineInfo), 1, 0);

			//	LineInfo用の項目
			result.AddValue(nameof(this.BorderLineType), this.BorderLineType);
			result.AddValue(nameof(this.IsPaperSaving), this.IsPaperSaving);

			//	PageElement用の項目
			result.AddValue(nameof(this.Clip), this.Clip);
			result.AddValue(nameof(this.Matrix), this.Matrix);
			result.AddValue(nameof(this.OrgHeight), this.OrgHeight);
			result.AddValue(nameof(this.OrgPageNum), this.OrgPageNum);
			result.AddValue(nameof(this.OrgWidth), this.OrgWidth);
			result.AddValue(nameof(this.Points), this.Points);
			result.AddValue(nameof(this.TrimRect), this.TrimRect);
			result.AddValue(nameof(this.FrameBorder), this.FrameBorder);
			result.AddValue(nameof(this.FrameRect), this.FrameRect);
			result.AddValue(nameof(this.ObjectNum), this.ObjectNum);

			result.AddValue(nameof(this.RenderTransform), this.RenderTransform);
			result.AddValue(nameof(this.ViewScaleRate), this.ViewScaleRate);
			result.AddValue(nameof(this.ZOrderIndex), this.ZOrderIndex);
			return result;
		}
	}
}
