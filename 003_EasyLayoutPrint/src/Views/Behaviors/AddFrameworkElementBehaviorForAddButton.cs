/*
 * Works like AddFrameworkElementBehavior, but adds the attached element to the shared dictionary
 * only when its DataContext is an AddPhysicalPage, so other elements carrying this behavior are
 * left out. Registration happens once each time a different dictionary instance is assigned to
 * FrameworkElementDic.
 */
using Elp.Common;
using Elp.Pages;
using System.Windows;
using System.Windows.Interactivity;

namespace EasyLayoutPrint.Views.Behaviors
{
    public class AddFrameworkElementBehaviorForAddButton : Behavior<System.Windows.FrameworkElement>
    {
        public ObservableDictionary<object, FrameworkElement> FrameworkElementDic
        {
            get { return (ObservableDictionary<object, FrameworkElement>)GetValue(FrameworkElementDicProperty); }
            set { SetValue(FrameworkElementDicProperty, value); }
        }
        public static readonly DependencyProperty FrameworkElementDicProperty
            = DependencyProperty.Register(nameof(FrameworkElementDic), typeof(ObservableDictionary<object, FrameworkElement>),
                                            typeof(AddFrameworkElementBehaviorForAddButton),
                                            new PropertyMetadata(null, OnFrameworkElementDicChanged));

        /// <summary>
        /// Runs only when the property value changes. The type checks skip a null or differently
        /// typed new value.
        /// </summary>
        private static void OnFrameworkElementDicChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((d is AddFrameworkElementBehaviorForAddButton) && (e.NewValue is ObservableDictionary<object, FrameworkElement>))
            {
                var behavior = (AddFrameworkElementBehaviorForAddButton)d;
                var dictionary = (ObservableDictionary<object, FrameworkElement>)e.NewValue;

                var element = behavior.AssociatedObject;

                // Any other DataContext, including null, fails this test, and the element is not
                // added.
                if (element.DataContext is AddPhysicalPage)
                {
                    dictionary.Add(element.DataContext, element);
                }
            }
        }
    }
}
