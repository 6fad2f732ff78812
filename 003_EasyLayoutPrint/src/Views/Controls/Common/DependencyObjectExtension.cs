/*
 * Depth-first search of the visual tree for a descendant whose runtime type equals childType
 * exactly, optionally also matching its Name. Subclasses of childType do not match, but their own
 * children are still searched. The first match in child order is returned, and null is returned
 * when nothing matches or reference is null.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace EasyLayoutPrint.Views.Controls.Common
{
    /// <summary>
    /// DependencyObjectの拡張クラス.
    /// </summary>
    public static class DependencyObjectExtension
    {
        public static DependencyObject FindChild(this DependencyObject reference, Type childType, string childName)
        {
            DependencyObject child = null;

            if (reference != null)
            {
                int childrenCount = VisualTreeHelper.GetChildrenCount(reference);

                for (int i = 0; i < childrenCount; i++)
                {
                    var obj = VisualTreeHelper.GetChild(reference, i);

                    // Only elements of another type are descended into. A child of the right type
                    // with the wrong name is skipped together with its subtree.
                    if (obj.GetType() != childType)
                    {
                        child = FindChild(obj, childType, childName);
                        if (child == null)
                        {
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(childName))
                        {
                            // When a name is given and the matching element is not a
                            // FrameworkElement, it has no Name to compare, so it is neither
                            // returned nor searched further.
                            if (obj is FrameworkElement frameworkElement)
                            {
                                if (frameworkElement.Name != childName)
                                {
                                    continue;
                                }
                                else
                                {
                                    child = obj;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // An empty or null childName accepts the first element of the exact
                            // type.
                            child = obj;
                            break;
                        }
                    }
                }
            }
            return child;
        }
    }
}
