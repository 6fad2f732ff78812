/*
 * Stand-in for System.Windows.Interactivity (Blend SDK), which NuGet does not serve:
 * Behavior, Behavior<T>, BehaviorCollection, Interaction.Behaviors and the xmlns, as ElroLin uses them.
 * Behaviors are Freezables in a FreezableCollection, so bindings on their properties reach the DataContext.
 */
using System;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    /// <summary>An object that adds behaviour to the element it is attached to.</summary>
    public abstract class Behavior : Freezable
    {
        internal Behavior()
        {
        }

        protected DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == AssociatedObject)
            {
                return;
            }
            // Attaching to a second element while already attached only replaces the element here,
            // without calling OnDetaching. The Blend SDK Behavior throws InvalidOperationException
            // in that case, and also when the element is not of the behavior's type.
            AssociatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            if (AssociatedObject == null)
            {
                return;
            }
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>A behaviour for elements of type T.</summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }

    /// <summary>The behaviours of one element: attaches those added, detaches those removed.</summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly System.Collections.Generic.List<Behavior> attached = new System.Collections.Generic.List<Behavior>();

        internal BehaviorCollection()
        {
            ((System.Collections.Specialized.INotifyCollectionChanged)this).CollectionChanged += (s, e) => Update();
        }

        internal DependencyObject AssociatedObject { get; private set; }

        internal void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            Update();
        }

        private void Update()
        {
            foreach (var behavior in attached.ToArray())
            {
                if (!Contains(behavior) || AssociatedObject == null)
                {
                    behavior.Detach();
                    attached.Remove(behavior);
                }
            }
            if (AssociatedObject == null)
            {
                return;
            }
            foreach (var behavior in this)
            {
                if (!attached.Contains(behavior))
                {
                    behavior.Attach(AssociatedObject);
                    attached.Add(behavior);
                }
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }

    /// <summary>The attached property Interaction.Behaviors.</summary>
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(OnBehaviorsChanged));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        private static void OnBehaviorsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (args.OldValue as BehaviorCollection)?.Attach(null);
            (args.NewValue as BehaviorCollection)?.Attach(obj);
        }
    }
}
