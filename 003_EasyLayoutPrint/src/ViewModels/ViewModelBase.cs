/*
 * Base view model that raises property change notifications, switches pages through a WPF
 * NavigationService and unhooks listeners on disposal. Navi must be assigned before SwitchPage is
 * called, because SwitchPage reads it with no null check. Dispose() and the finalizer both lead
 * into Dispose(bool), and the Disposed flag turns any later call into a no-op.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace EasyLayoutPrint.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        public ViewModelBase()
        {
            Disposed = false;
        }

        /// <summary>
        /// Runs only when Dispose() was never called. It passes false, so handler removal is
        /// skipped during finalization.
        /// </summary>
        ~ViewModelBase()
        {
            Dispose(false);
        }

        #region Properties
        private NavigationService navi;
        public NavigationService Navi
        {
            get { return navi; }
            set { navi = value; }
        }
        protected bool Disposed { get; set; }
        #endregion Properties

        #region SwitchPage
        public virtual void SwitchPage(Page nextPage, bool writePageMoveLog = true)
        {
            if (writePageMoveLog)
            {
                Elp.Log.Logger.WriteLinePageMove(nextPage.Title);
            }

            while (navi.CanGoBack) navi.RemoveBackEntry();

            Page currentPage = navi.Content as Page;
            // The as-cast yields null when the context is not a PageViewModelBase. The DataContext
            // is therefore cleared only when it is a TopPageViewModel.
            if (currentPage != null && currentPage.DataContext as ViewModels.PageViewModels.PageViewModelBase is ViewModels.PageViewModels.TopPageViewModel)
            {
                currentPage.DataContext = null;
            }

            navi.Navigate(nextPage);
        }
        #endregion SwitchPage

        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion IDisposable

        #region INotifyPropertyChanged
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Relays another object's PropertyChanged as this object's own event, keeping the same
        /// property name.
        /// </summary>
        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(e.PropertyName);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion INotifyPropertyChanged

        protected virtual void Dispose(bool disposing)
        {
            if (Disposed) return;

            if (disposing)
            {
                if (PropertyChanged != null)
                {
                    // Unsubscribing each handler on the invocation list drops this object's
                    // references to its listeners.
                    foreach (var d in PropertyChanged.GetInvocationList())
                        PropertyChanged -= d as PropertyChangedEventHandler;
                }
            }
            Disposed = true;
        }
    }
}
