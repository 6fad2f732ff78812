/*
 * Returns the WPF transform between an element and one of its descendants, with a flag choosing
 * the direction.
 */
using System.Windows;
using System.Windows.Media;

namespace EasyLayoutPrint.ViewModels
{
   /// <summary>
   /// イメージの座標系から他の座標系へ変換する行列(GeneralTransform)を作るクラス
   /// </summary>
   public class GeneralTransformGenerator
   {
       /// <summary>
       /// GeneralTransform(VisualのTransformToDescendantメソッドとTransformToAncestorメソッドの戻り値)を生成する
       /// </summary>
       /// <param name="parent">親要素</param>
       /// <param name="child">子要素</param>
       /// <param name="isTransformChildToParent">子から親への行列が欲しいか</param>
       /// <returns>子から見たら親、親から見たら子への行列</returns>
       public GeneralTransform Generate(UIElement parent, UIElement child, bool isTransformChildToParent = true)
       {
           GeneralTransform transform = null;

           // True maps child coordinates into the parent, and false maps parent coordinates into
           // the child; in both cases child must be a visual descendant of parent, or WPF throws.
           if (isTransformChildToParent)
           {
               transform = child.TransformToAncestor(parent);
           }
           else
           {
               transform = parent.TransformToDescendant(child);
           }
           return transform;
       }
   }
}
