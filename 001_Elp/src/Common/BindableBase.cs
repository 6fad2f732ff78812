/*
 * Base for objects that raise PropertyChanged and can detach all subscribers. Dispose(true)
 * removes every handler from the event, and the Disposed flag makes it run only once. The
 * finalizer calls Dispose(false), which only sets the flag. OnPropertyChanged can be attached to
 * another object's event to re-raise its non-null property names from this instance.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Elp.Common
{
	[Serializable]
	public class BindableBase : System.ComponentModel.INotifyPropertyChanged, IDisposable
	{
		public BindableBase()
		{
			this.Disposed = false;
		}

		~BindableBase()
		{
			Dispose(false);
		}

		/// <summary>
		/// NonSerialized on the event's backing field keeps subscribers out of binary
		/// serialization.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		protected bool Disposed
		{
			get;
			private set;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected void NotifyPropertyChanged(string propertyName)
		{
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		protected virtual void Dispose(bool disposing)
		{
			if (this.Disposed)
			{
				return;
			}

			if (disposing && this.PropertyChanged != null)
			{
				foreach (var handler in this.PropertyChanged?.GetInvocationList())
				{
					this.PropertyChanged -= handler as PropertyChangedEventHandler;
				}
			}

			this.Disposed = true;
		}

		protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e == null)
			{
				return;
			}

			if (e.PropertyName == null)
			{
				return;
			}

			this.NotifyPropertyChanged(e.PropertyName);
		}
	}
}
