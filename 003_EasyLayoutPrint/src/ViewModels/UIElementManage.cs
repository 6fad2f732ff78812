/*
 * Holds references to six interface elements of the editing screen as bindable properties, so
 * other code can reach them through one object. Each setter stores the element and then raises a
 * change notification carrying the property's own name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace EasyLayoutPrint.ViewModels
{
    public class UIElementManage : Elp.Common.BindableBase
    {
        private UIElement editAreaOverallGrid;
        public UIElement EditAreaOverallGrid
        {
            get { return editAreaOverallGrid; }
            // The setter makes no comparison, so assigning the same element again still raises a
            // notification. The same holds for every property here.
            set
            {
                editAreaOverallGrid = value;
                NotifyPropertyChanged("EditAreaOverallGrid");
            }
        }

        /// <summary>
        /// The notification string must match the property name exactly, spelling included, or
        /// bindings to ItemControlGrid will not refresh.
        /// </summary>
        private UIElement itemControlGrid;
        public UIElement ItemControlGrid
        {
            get { return itemControlGrid; }
            set
            {
                itemControlGrid = value;
                NotifyPropertyChanged("ItemControlGrid");
            }
        }

        private UIElement printPageBindItemsControl;
        public UIElement PrintPageBindItemsControl
        {
            get { return printPageBindItemsControl; }
            set
            {
                printPageBindItemsControl = value;
                NotifyPropertyChanged("PrintPageBindItemsControl");
            }
        }

        private UIElement imageInfoBindCanvas;
        public UIElement ImageInfoBindCanvas
        {
            get { return imageInfoBindCanvas; }
            set
            {
                imageInfoBindCanvas = value;
                NotifyPropertyChanged("ImageInfoBindCanvas");
            }
        }

        private UIElement objectImage;
        public UIElement ObjectImage
        {
            get { return objectImage; }
            set
            {
                objectImage = value;
                NotifyPropertyChanged("ObjectImage");
            }
        }
        private UIElement listBoxItem;
        public UIElement ListBoxItem
        {
            get { return listBoxItem; }
            set
            {
                listBoxItem = value;
                NotifyPropertyChanged("ListBoxItem");
            }
        }
    }
}
