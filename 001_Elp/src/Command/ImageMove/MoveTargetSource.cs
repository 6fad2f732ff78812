/*
 * Bundles the inputs of one element move: the source and destination containers, the element being
 * moved, the start and end points of its centre, the destination page number, an index and a
 * stack-mode flag. Every member is a plain settable property.
 */
using System;
using System.Windows;
using Elp.Pages.Interfaces;

namespace Elp.Command.ImageMove
{
	/// <summary>
	/// ImageMoveBase Protect用プロパティ
	/// </summary>
	public class MoveTargetSource
	{
		/// <summary>
		/// 元IOperationInfoの所属PageCollection
		/// </summary>
		public IPageElementContainer SrcElementContainer { get; set; }

		/// <summary>
		/// 先IOperationInfoの所属PageCollection
		/// </summary>
		public IPageElementContainer DstElementContainer { get; set; }

		/// <summary>
		/// 移動対象オブジェクト
		/// </summary>
		public IOperationInfo SrcElement { get; set; }

		/// <summary>
		/// 移動対象オブジェクトの中心座標移動開始座標
		/// </summary>

		public Point BeginPos { get; set; }

		/// <summary>
		/// 移動対象オブジェクトの中心座標移動終了座標
		/// </summary>
		public Point EndPos { get; set; }

		/// <summary>
		/// 先のIOperationInfoの属する物理ページ数
		/// </summary>
		public int PageNum { get; set;}

		public int Index { get; set; }

		/// <summary>
		/// スタック時に images が消滅するバグの修正
		/// </summary>
		public bool IsStackMode { get; set; }
	}
}
