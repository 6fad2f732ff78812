/*
 * Holds a lower and an upper bound for any comparable type, tests whether a value lies between
 * them, and clamps a value into them.
 */
using System;

namespace EasyLayoutPrint.ViewModels
{
    public class EffectiveRange<T> : ViewModelBase where T : IComparable
    {
        private T min;
        private T max;

        public EffectiveRange(T min, T max)
        {
            // Fields are set directly, so construction raises no change notification.
            this.min = min;
            this.max = max;
        }

        public T Min
        {
            get { return this.min; }
            set
            {
                this.min = value;
                this.NotifyPropertyChanged("Min");
            }
        }

        public T Max
        {
            get { return this.max; }
            set
            {
                this.max = value;
                this.NotifyPropertyChanged("Max");
            }
        }

        public bool IsInRange(T target)
        {
            // Both bounds are inclusive: with min 1 and max 10, both 1 and 10 pass and 11 fails.
            bool isInMax = target.CompareTo(this.max) <= 0;
            bool isInMin = target.CompareTo(this.min) >= 0;
            return isInMax && isInMin;
        }

        public void RoundInRange(ref T target)
        {
            // Clamps in place: with min 1 and max 10, 0 becomes 1, 15 becomes 10, and 5 is left
            // unchanged.
            if (target.CompareTo(this.min) < 0)
            {
                target = this.min;
                return;
            }
            if (target.CompareTo(this.max) > 0)
            {
                target = this.max;
                return;
            }
        }
    }
}
