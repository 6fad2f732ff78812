/*
 * Holds a pair of values of one type, one for the X direction and one for the Y direction. Setting
 * either one raises a property change notification through BindableBase, so bindings can follow
 * each axis separately.
 */
using System;
using Elp.Common;

namespace Elp.Pages
{
    /// <summary>
    /// 方向に応じた値を保持するジェネリッククラスです。 例えダブルボトムの場合のX軸Y軸方向の値
    /// </summary>
    /// <typeparam name="T">データ型</typeparam>
    public class DirectionValue<T> : BindableBase
    {
        /// <summary>
        /// プライベートメンバ：X方向の値
        /// </summary>
        private T xDirValue;
        /// <summary>
        /// プライベートメンバ：Y方向の値
        /// </summary>
        private T yDirValue;

        public DirectionValue()
        {
            this.xDirValue = default(T);
            this.yDirValue = default(T);
        }

        /// <summary>
        /// Chaining to this() first assigns the defaults, and the given values then replace them.
        /// </summary>
        public DirectionValue(T xDirValue, T yDirValue) : this()
        {
            this.xDirValue = xDirValue;
            this.yDirValue = yDirValue;
        }
        /// <summary>
        /// X方向の値
        /// </summary>
        public T XDirValue
        {
            get
            {
                return xDirValue;
            }
            set
            {
                xDirValue = value;
                // The notification fires on every set, even when the new value equals the old one.
                this.NotifyPropertyChanged("XDirValue");
            }
        }
        /// <summary>
        /// Y方向の値
        /// </summary>
        public T YDirValue
        {
            get
            {
                return yDirValue;
            }
            set {
                yDirValue = value;
                this.NotifyPropertyChanged("YDirValue");
            }
        }

        /// <summary>
        /// DirectionValue を表した文字列を取得する
        /// </summary>
        /// <returns>DirectionValue を表した文字列 </returns>
        public override string ToString()
        {
            // Both values are formatted with their own string forms, X first, then Y.
            return String.Format("X方向の値 : {0}, Y方向の値 : {1}", this.XDirValue, this.YDirValue);
        }
    }
}
