/*
 * Registers the element this behavior is attached to in a shared dictionary, keyed by the
 * element's DataContext, at the moment a dictionary is assigned to FrameworkElementDic. Each newly
 * assigned dictionary instance gets one entry. Later DataContext changes, or detaching the
 * behavior, do not update that entry.
 */
using Elp.Common;
using System.Windows;
using System.Windows.Interactivity;

namespace EasyLayoutPrint.Views.Behaviors
{
    public class AddFrameworkElementBehavior : Behavior<System.Windows.FrameworkElement>
    {
        public ObservableDictionary<object, FrameworkElement> FrameworkElementDic
        {
            get { return (ObservableDictionary<object, FrameworkElement>)GetValue(FrameworkElementDicProperty); }
            set { SetValue(FrameworkElementDicProperty, value); }
        }
        public static readonly DependencyProperty FrameworkElementDicProperty
            = DependencyProperty.Register(nameof(FrameworkElementDic), typeof(ObservableDictionary<object, FrameworkElement>),
                                            typeof(AddFrameworkElementBehavior),
                                            new PropertyMetadata(null, OnFrameworkElementDicChanged));

        /// <summary>
        /// Runs only when the property value changes, so assigning the same dictionary instance
        /// again adds nothing. The type checks skip a null new value.
        /// </summary>
        private static void OnFrameworkElementDicChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((d is AddFrameworkElementBehavior) && (e.NewValue is ObservableDictionary<object, FrameworkElement>))
            {
                var behavior = (AddFrameworkElementBehavior)d;
                var dictionary = (ObservableDictionary<object, FrameworkElement>)e.NewValue;

                var element = behavior.AssociatedObject;

                // The view model object is the key and the element is the value, so a lookup by
                // view model returns the element that displays it.
                dictionary.Add(element.DataContext, element);
            }
        }
    }
}
