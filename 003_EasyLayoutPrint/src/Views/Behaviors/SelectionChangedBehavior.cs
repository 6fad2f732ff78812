/*
 * Keeps the list box items of an edit page selected exactly for the objects in
 * SelectedItemCollection. ListBoxItemDic maps each object to its item container. A sync asks
 * EditPageBase to add items whose object is selected but whose item is not, and to remove items
 * that are selected but whose object is not. A sync waits until the page has loaded. If some
 * selected objects have no container yet, it also waits for ListBoxItemDic to change and re-syncs
 * on each change until every selected object has an entry.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using EasyLayoutPrint.Views.Controls.EditPage;
using Elp.Common;
using Elp.Util;

namespace EasyLayoutPrint.Views.Behaviors
{
  public class SelectionChangedBehavior : Behavior<EditPageBase>
  {

    public static readonly DependencyProperty SelectedItemCollectionProperty =
        DependencyProperty.Register(nameof(SelectedItemCollection), typeof(IList), typeof(SelectionChangedBehavior),
        new PropertyMetadata(null, OnSelectedItemCollectionChanged));

    public IList SelectedItemCollection
    {
      get => (IList)GetValue(SelectedItemCollectionProperty);
      set => SetValue(SelectedItemCollectionProperty, value);
    }

    public static readonly DependencyProperty ListBoxItemDicProperty
       = DependencyProperty.Register(nameof(ListBoxItemDic), typeof(ObservableDictionary<object, FrameworkElement>), typeof(SelectionChangedBehavior),
         new PropertyMetadata(null, OnListBoxItemDicChanged));

    public ObservableDictionary<object, FrameworkElement> ListBoxItemDic
    {
      get => (ObservableDictionary<object, FrameworkElement>)GetValue(ListBoxItemDicProperty);
      set => SetValue(ListBoxItemDicProperty, value);
    }


    private static void OnSelectedItemCollectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // Only lists that raise change notifications are followed. Items already in the list are
      // synced at once if the dictionary is present.
      if (d is SelectionChangedBehavior oldBehavior && e.OldValue is INotifyCollectionChanged oldList)
      {
        oldList.CollectionChanged -= oldBehavior.OnSelectedItemCollectionCollectionChanged;
      }
      if (d is SelectionChangedBehavior behavior && e.NewValue is IList list && e.NewValue is INotifyCollectionChanged)
      {
        ((INotifyCollectionChanged)e.NewValue).CollectionChanged += behavior.OnSelectedItemCollectionCollectionChanged;
        if (list.Count > 0 && behavior.ListBoxItemDic != null)
        {
          behavior.SyncSelectionListBoxItem();
        }
      }
    }


    private static void OnListBoxItemDicChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (!(d is SelectionChangedBehavior behavior)) { return; }
      if (e.OldValue is ObservableDictionary<object, FrameworkElement> oldDic)
      {
        oldDic.CollectionChanged -= behavior.OnListBoxItemDicCollectionChanged;
      }
      if (behavior.ListBoxItemDic != null && behavior.SelectedItemCollection != null && behavior.SelectedItemCollection.Count > 0)
      {
        behavior.SyncSelectionListBoxItem();
      }
    }


    private void OnListBoxItemDicCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Each change syncs whatever containers exist so far. The handler unhooks itself once every
      // selected object has an entry.
      this.AddAllSelectedListBoxItem();
      this.RemoveAllUnselectedListBoxItem();

      if (this.HasRequredListBoxItem())
        this.ListBoxItemDic.CollectionChanged -= this.OnListBoxItemDicCollectionChanged;
    }


    private void OnSelectedItemCollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (this.ListBoxItemDic == null)
        return;

      this.SyncSelectionListBoxItem();
    }


    private void SyncSelectionListBoxItem()
    {
      // Before Loaded, the sync is postponed; the Loaded handler runs it once and then unhooks
      // itself.
      if (!this.AssociatedObject.IsLoaded)
      {
        this.AssociatedObject.Loaded += this.OnLoadedAssosiatedObject;
        return;
      }

      if (this.HasRequredListBoxItem())
      {
        this.AddAllSelectedListBoxItem();
        this.RemoveAllUnselectedListBoxItem();
      }
      else
      {
        // Some selected objects have no container yet, so the sync is retried from
        // OnListBoxItemDicCollectionChanged.
        ListBoxItemDic.CollectionChanged += this.OnListBoxItemDicCollectionChanged;
      }
    }


    private void OnLoadedAssosiatedObject(object sender, RoutedEventArgs e)
    {
      this.SyncSelectionListBoxItem();
      this.AssociatedObject.Loaded -= this.OnLoadedAssosiatedObject;
    }


    private void AddAllSelectedListBoxItem()
    {
      var collection = this.GetSelectionItemCollection(true);
      this.AllListBoxItemAction(collection, (epb, lbi) => { epb.AddSelectedListBoxItem(lbi); });
    }


    private void RemoveAllUnselectedListBoxItem()
    {
      var collection = this.GetSelectionItemCollection(false);
      this.AllListBoxItemAction(collection, (epb, lbi) => { epb.RemoveSelectedListBoxItem(lbi); });
    }


    private void AllListBoxItemAction(IEnumerable<object> collection, System.Action<EditPageBase, ListBoxItem> action)
    {
      EditPageBase editPageBase = this.AssociatedObject;

      collection.ForEach(i =>
      {
        // Entries that are null or are not a ListBoxItem are skipped.
        FrameworkElement value = this.ListBoxItemDic[i];

        if (value == null) return;
        if (value is ListBoxItem)
        {
          action.Invoke(editPageBase, (ListBoxItem)value);
        }
      });
    }



    /// <summary>
    /// The result is true when every selected object is a key in the dictionary. An empty selection
    /// also gives true.
    /// </summary>
    private bool HasRequredListBoxItem()
    {
      IEnumerable<object> castedSelectedItemCollection = this.GetCastedSelectedItemCollection();
      var except = castedSelectedItemCollection.Except(this.ListBoxItemDic.Keys);

      return except.Count() == 0;
    }



    /// <summary>
    /// For selected objects {A,B} and items currently selected for {B,C}, passing true yields {A}
    /// to add and passing false yields {C} to remove.
    /// </summary>
    private IEnumerable<object> GetSelectionItemCollection(bool isSelected)
    {
      var lbiCollection = this.GetSelectedListBoxItemKeyCollection();
      var castedSelectedIitemCollection = this.GetCastedSelectedItemCollection();


      IEnumerable<object> collection = null;
      if (isSelected)
        // 元々選択していないアイテムのキーを取得する
        collection = castedSelectedIitemCollection.Except(lbiCollection).ToList();
      else
        collection = lbiCollection.Except(castedSelectedIitemCollection).ToList();

      return collection;
    }


    private IEnumerable<object> GetCastedSelectedItemCollection()
    {
      return this.SelectedItemCollection.Cast<object>();
    }


    private IEnumerable<object> GetSelectedListBoxItemKeyCollection()
    {
      // Collects the keys whose entry is a ListBoxItem that is currently selected. Entries that
      // are not a ListBoxItem always count as unselected.
      var pair = this.ListBoxItemDic.Where(kvp => (CheckCastedListBoxItemIsSelected(kvp.Value)))
        .Select(kvp => (kvp.Key)).ToList();

      return pair;
    }


    private bool CheckCastedListBoxItemIsSelected(FrameworkElement element)
    {
      bool isSelected = false;

      if (element is ListBoxItem)
        isSelected = ((ListBoxItem)element).IsSelected;

      return isSelected;
    }


  }
}
