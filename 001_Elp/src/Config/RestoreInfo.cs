/*
 * A named, versioned key/value bag used to save and rebuild objects. AddValue stores entries,
 * GetValue and TryGetValue read them back as T, and Dispose releases disposable values on the WPF
 * dispatcher thread. A read succeeds only when the stored object is a T; otherwise it falls back
 * to the default.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Elp.Config {
    public sealed class RestoreInfo : IDisposable {
        public int MajorVersion { get; }
        public int MinorVersion { get; }
        public string Name { get; }

        private bool Disposed { get; set; }

        private readonly Dictionary<string, object> valueTable = new Dictionary<string, object>();

        public RestoreInfo(string name, int majorVersion = 1, int minorVersion = 0) {
            Disposed = false;
            Name = name;
            MajorVersion = majorVersion;
            MinorVersion = minorVersion;
        }

        ~RestoreInfo() {
            Dispose(false);
        }

        /// <summary>
        /// Example: after AddValue("n", 3), GetValue&lt;int&gt;("n") gives 3.
        /// GetValue&lt;long&gt;("n", -1) gives -1 because the box holds an int, and a missing key
        /// also gives -1.
        /// </summary>
        public T GetValue<T>(string key, T defaultValue = default(T)) {
            T retValue = defaultValue;
            if (valueTable.TryGetValue(key, out object outValue)) {
                if (outValue is T castedValue) {
                    retValue = castedValue;
                }
            }

            return retValue;
        }

        public bool TryGetValue<T>(string key, out T value) {
            if (valueTable.TryGetValue(key, out object outValue)) {
                if (outValue is T castedValue) {
                    value = castedValue;
                    return true;
                }
            }

            value = default(T);
            return false;
        }

        public void AddValue(string key, object value) {
            // Dictionary.Add throws on a duplicate key, so Remove must come first to replace a
            // value.
            valueTable.Add(key, value);
        }

        public void Remove(string key) {
            valueTable.Remove(key);
        }

        public bool ContainsKey(string key) {
            return valueTable.ContainsKey(key);
        }

        public Dictionary<string, object> GetValuesTable() {
            // Returns a new dictionary, so adding or removing in it does not reach this object;
            // the values are the same objects.
            return new Dictionary<string, object>(valueTable);
        }

        private void Dispose(bool disposing) {
            if (Disposed) {
                return;
            }

            if (disposing) {
                foreach (var value in valueTable.Values) {
                    if (value is IDisposable disposable) {
                        // A disposable value is disposed directly; a collection of IRestorable
                        // items is walked, and each item that is IDisposable is disposed.
                        DisposeOnMainThread(disposable);
                    } else if (value is IEnumerable<IRestorable> restorableCollection) {
                        foreach (var item in restorableCollection) {
                            DisposeOnMainThread(item as IDisposable);
                        }
                    }
                }

                valueTable.Clear();
            }

            Disposed = true;
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void DisposeOnMainThread(IDisposable disposable) {
            if (disposable != null) {
                var disposeAction = new Action(() => {
                    disposable.Dispose();
                });

                // Invoke runs synchronously on the UI dispatcher; when there is no Application,
                // nothing is disposed.
                Application.Current?.Dispatcher?.Invoke(disposeAction);
            }
        }
    }
}
