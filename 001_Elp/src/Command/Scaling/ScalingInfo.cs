/*
 * Carries the result of one scaling calculation: the scale ratio, the new rectangle, the transform
 * and the image it applies to. All values are set once in the constructor, and IsIncludeGap
 * defaults to true.
 */
using System.Windows;
using System.Windows.Media;
using Elp.Pages;

namespace Elp.Command.Scaling
{
	public class ScalingInfo
	{
		public ScalingInfo(double scaleRatio, Rect newImageInfoRect, GeneralTransform transform, ImageInfo imgInfo, bool isIncludeGap = true)
		{
			ScaleRatio = scaleRatio;
			NewImageInfoRect = newImageInfoRect;
			IsIncludeGap = isIncludeGap;
			Transform = transform;
			ImageInfo = imgInfo;
		}
		public double ScaleRatio { get; private set; }
		public Rect NewImageInfoRect { get; private set; }
		public bool IsIncludeGap { get; private set; }
		public GeneralTransform Transform { get; private set; }
		public ImageInfo ImageInfo { get; private set; }
	}
}
