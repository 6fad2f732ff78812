/*
 * Provides a spin box for a size value, where CountValue holds the number, CountValueText holds
 * what the text box shows, and each is kept in line with the other. Writing CountValue runs
 * OnCountValueChanged, which sets CountValueText through SetCountValueText. That method parses the
 * text, clamps it to MinCountValue and MaxCountValue (0 meaning no maximum), writes CountValue
 * back if it differs and formats the text for SizeUnitType. Buttons, arrow keys and the wheel step
 * by StepValue times StepValueWeight, and the weight grows with button or key repeats until a key
 * release or a pointer change on a button resets it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Elp.Util;
using EasyLayoutPrint.ViewModels.Defines;

namespace EasyLayoutPrint.Views.Controls.Common
{
	/// <summary>
	/// NumericUpDown.xaml の相互作用ロジック
	/// </summary>
	public partial class NumericUpDown : UserControl
	{
		public static readonly DependencyProperty MinCountValueProperty
			= DependencyProperty.Register(nameof(MinCountValue), typeof(double), typeof(NumericUpDown),
			new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		/// <summary>
		/// Two-way by default, so a step writes back to the bound source, and every change runs
		/// OnCountValueChanged.
		/// </summary>
		public static readonly DependencyProperty CountValueProperty
			= DependencyProperty.Register(nameof(CountValue), typeof(double), typeof(NumericUpDown), 
			new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, 
				new PropertyChangedCallback(OnCountValueChanged)));

		public static readonly DependencyProperty MaxCountValueProperty
			= DependencyProperty.Register(nameof(MaxCountValue), typeof(double), typeof(NumericUpDown), 
			new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public static readonly DependencyProperty CountValueFontSizeProperty
			= DependencyProperty.Register(nameof(CountValueFontSize), typeof(double), typeof(NumericUpDown),
			new PropertyMetadata(15.0, null));

		public static readonly DependencyProperty IsControlEnabledProperty
			= DependencyProperty.Register(nameof(IsControlEnabled), typeof(bool), typeof(NumericUpDown),
			new PropertyMetadata(true));

		public static readonly DependencyProperty IsDuplexEnabledProperty
			= DependencyProperty.Register(nameof(IsDuplexEnabled), typeof(bool), typeof(NumericUpDown),
			new PropertyMetadata(true));

		public static readonly DependencyProperty IsGutterEnabledProperty
			= DependencyProperty.Register("IsGutterEnabled", typeof(bool), typeof(NumericUpDown),
			new PropertyMetadata(true));

		public static readonly DependencyProperty SizeUnitTypeProperty
			= DependencyProperty.Register(nameof(SizeUnitType), typeof(SizeUnitTypes), typeof(NumericUpDown),
			new FrameworkPropertyMetadata(SizeUnitTypes.MM));

		/// <summary>
		/// The text box binds to this one way, so typing never writes here; values arrive through
		/// the CLR setter.
		/// </summary>
		public static readonly DependencyProperty CountValueTextProperty
			= DependencyProperty.Register(nameof(CountValueText), typeof(string), typeof(NumericUpDown),
			new FrameworkPropertyMetadata("0"));

		public static readonly DependencyProperty IsZeroSetsBlankProperty
			= DependencyProperty.Register(nameof(IsZeroSetsBlank), typeof(bool), typeof(NumericUpDown),
			new FrameworkPropertyMetadata(false));
	
		private const int DEFAULT_VALUE = 0;

		/// <summary>
		/// Multiplier on StepValue for each step; UpdateStepValuWeight raises it and
		/// ResetRepeatCount returns it to 1.
		/// </summary>
		private int StepValueWeight = 1;
		private int UpDownRepeatCount;
		/// <summary>
		/// Arrow key steps are counted apart from button repeats because keys use the higher
		/// thresholds below.
		/// </summary>
		private int UpDownKeyRepeatCount;

		/// <summary>
		/// Button repeat counts at which the weight may rise to 5, 10, 50 and 100.
		/// </summary>
		private const int CountToWeightUp5 = 30;
		private const int CountToWeightUp10 = 70;
		private const int CountToWeightUp50 = 120;
		private const int CountToWeightUp100 = 200;

		private const int KeyCountToWeightUp5 = 150;
		private const int KeyCountToWeightUp10 = 350;
		private const int KeyCountToWeightUp50 = 600;
		private const int KeyCountToWeightUp100 = 1000;

		public NumericUpDown()
		{
			this.InitializeComponent();
			this.UpDownRepeatCount = 0;
			this.UpDownKeyRepeatCount = 0;
			this.StepValueWeight = 1;
		}

		public double MinCountValue
		{
			get { return (double)GetValue(MinCountValueProperty); }
			set { SetValue(MinCountValueProperty, value); }
		}

		public double CountValue
		{
			get { return (double)GetValue(CountValueProperty); }
			set { SetValue(CountValueProperty, value); }
		}
	
		public double MaxCountValue
		{
			get { return (double)GetValue(MaxCountValueProperty); }
			set { SetValue(MaxCountValueProperty, value); }
		}

		public double CountValueFontSize
		{
			get { return (double)GetValue(CountValueFontSizeProperty); }
			set { SetValue(CountValueFontSizeProperty, value); }
		}

		public bool IsControlEnabled
		{
			get { return (bool)GetValue(IsControlEnabledProperty); }
			set { SetValue(IsControlEnabledProperty, value); }
		}

		public bool IsDuplexEnabled
		{
			get { return (bool)GetValue(IsDuplexEnabledProperty); }
			set { SetValue(IsDuplexEnabledProperty, value); }
		}
	
		public bool IsGutterEnabled
		{
			get { return (bool)GetValue(IsGutterEnabledProperty); }
			set { SetValue(IsGutterEnabledProperty, value); }
		}

		public SizeUnitTypes SizeUnitType
		{
			get { return (SizeUnitTypes)GetValue(SizeUnitTypeProperty); }
			set { SetValue(SizeUnitTypeProperty,value); }
		}

		/// <summary>
		/// Assigning runs SetCountValueText, which parses, clamps and reformats the input rather
		/// than storing it as given.
		/// </summary>
		public string CountValueText
		{
			get { return (string)GetValue(CountValueTextProperty); }
			set { SetCountValueText(value); }
		}

		public bool IsZeroSetsBlank
		{
			get { return (bool)GetValue(IsZeroSetsBlankProperty); }
			set { SetValue(IsZeroSetsBlankProperty, value); }
		}

		/// <summary>
		/// Size of one step, looked up per unit in SIZE_UNIT_DECIMAL_DIGIT, so it follows
		/// SizeUnitType.
		/// </summary>
		public double StepValue
		{
			get { return SizeUnitDefines.SIZE_UNIT_DECIMAL_DIGIT[this.SizeUnitType]; }
		}

		/// <summary>
		/// The clamped value goes to the text, but the text setter writes it back: with
		/// MaxCountValue 10 and a bound value of 15, the text becomes "10", SetCountValueText sets
		/// CountValue to 10, and this callback runs once more and stops.
		/// </summary>
		private static void OnCountValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (!(d is NumericUpDown))
			{
				return;
			}

			var numericUpDown = (NumericUpDown)d;
			double value = numericUpDown.CountValue;

			//ブランクが許可されていて　且つ　値が"0"の場合
			if ((numericUpDown.IsZeroSetsBlank == true) && (value == 0.0))
			{
				//"0"はブランクにする
				numericUpDown.CountValueText = "";
				return;
			}

			value = Math.Max(value, numericUpDown.MinCountValue);
			// A MaxCountValue of 0 means no upper bound here.
			if (numericUpDown.MaxCountValue != 0)
			{
				value = Math.Min(value, numericUpDown.MaxCountValue);
			}
			numericUpDown.CountValueText = value.ToString();
		}

		private void UpButton_Click(object sender, RoutedEventArgs e)
		{
			this.UpEvent(e);
		}

		private void UpEvent(RoutedEventArgs e)
		{
			// The weight is updated before stepping, so this step uses the tier earned by earlier
			// repeats.
			this.UpdateStepValuWeight();
			// A value under the minimum is first snapped up to it, without stepping.
			if (this.MinCountValue > this.CountValue)
			{
				SetValue(CountValueProperty, this.MinCountValue);
			}
			else if ((CountValue < MaxCountValue) || (MaxCountValue == 0))
			{
				// Decimal arithmetic keeps a sum such as 12.3 + 0.1 exact before converting back
				// to double.
				decimal value = (decimal)CountValue + (decimal)(StepValue * this.StepValueWeight);
				if ((MaxCountValue != 0) && (value >= (decimal)MaxCountValue))
				{
					value = (decimal)MaxCountValue;
				}

				SetValue(CountValueProperty, (double)value);

				// Wheel events add to neither count, so only held buttons and keys accelerate.
				if (e is KeyEventArgs)
				{
					this.UpDownKeyRepeatCount++;
				}
				else if (!(e is MouseWheelEventArgs))
				{
					this.UpDownRepeatCount++;
				}
			}
			else if (CountValue >= MaxCountValue)
			{
				SetValue(CountValueProperty, MaxCountValue);
			}
		}

		private void DownButton_Click(object sender, RoutedEventArgs e)
		{
			this.DownEvent(e);
		}

		private void TextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Only the Down and Up arrows step the value; other keys are left to the text box.
			if (e.Key == Key.Down)
			{
				this.DownEvent(e);
			}
			else if (e.Key == Key.Up)
			{
				this.UpEvent(e);
			}
		}

		private void TextBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Releasing an arrow ends the run, so the next press starts again at weight 1.
			if (e.Key == Key.Down || e.Key == Key.Up)
			{
				this.ResetRepeatCount();
			}
		}

		private void DownEvent(RoutedEventArgs e)
		{
			this.UpdateStepValuWeight();
			if (CountValue > MinCountValue)
			{
				// A value below one step drops straight to 0 instead of subtracting, and this path
				// adds nothing to the repeat counts.
				if (this.CountValue < this.StepValue)
				{
					SetValue(CountValueProperty, (double)0);
				}
				else
				{
					// This is the same decimal step as UpEvent, clamped so it stops at
					// MinCountValue.
					decimal value = (decimal)CountValue - (decimal)this.StepValue * this.StepValueWeight;
					if (value <= (decimal)this.MinCountValue)
					{
						value = (decimal)this.MinCountValue;
					}
					SetValue(CountValueProperty, (double)value);

					if (e is KeyEventArgs)
					{
						this.UpDownKeyRepeatCount++;
					}
					else if (!(e is MouseWheelEventArgs))
					{
						this.UpDownRepeatCount++;
					}
				}
			}
			else if (CountValue <= MinCountValue)
			{
				SetValue(CountValueProperty, MinCountValue);
			}
			else if (CountValue > MaxCountValue)
			{
				SetValue(CountValueProperty, MaxCountValue);
			}
		}

		private void TextBox_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			// A positive delta steps up, and a zero or negative delta steps down.
			if (e.Delta > 0)
			{
				this.UpEvent(e);
			}
			else
			{
				this.DownEvent(e);
			}
		}

		private void OnEnterKey(object sender, EventArgs e)
		{
			// The entered text comes in as sender; a sender of any other type is ignored.
			if (sender is string)
			{
				//ブランクが許可されていて　且つ　入力された値が"0"の場合
				if (this.IsZeroSetsBlank == true)
				{
					// Empty or non-numeric text counts as 0, as in SetCountValueText.
					double enteredValue;
					if ((string)sender == "" || !double.TryParse((string)sender, out enteredValue) || enteredValue == 0.0)
					{
						//"0"はブランクにする
						CountValueText = "";
						return;
					}
				}

				CountValueText = (string)sender;
			}
		}

		private void SetCountValueText(string value)
		{
			// Text that does not parse counts as 0, so "abc" becomes 0 and is then clamped to
			// MinCountValue or shown blank.
			double doubleValue = 0;
			if (!(double.TryParse(value, out doubleValue)))
			{
				doubleValue = 0;
			}

			double valueSet = doubleValue;	//Min/Max判定用

			//ブランクが許可されていて　且つ　値が"0"の場合
			if ((this.IsZeroSetsBlank == true) && (doubleValue == 0.0))
			{
				// In the blank case CountValue is still written, so the bound source sees 0.
				if (this.CountValue != valueSet)
				{
					this.SetValue(CountValueProperty, valueSet);
				}
				//"0"はブランクにする
				SetValue(CountValueTextProperty, string.Empty);
				return;
			}

			valueSet = Math.Max(valueSet, this.MinCountValue);
			if (this.MaxCountValue != 0)
			{
				valueSet = Math.Min(valueSet, this.MaxCountValue);
			}

			// Writing only on a change ends the round trip with OnCountValueChanged, which would
			// otherwise set the text again.
			if (this.CountValue != valueSet)
			{
				this.SetValue(CountValueProperty, valueSet);
			}
			// The shown text comes from the stored CountValue in the unit's format, not from the
			// raw input: with limits 1 and 10, typing 25 stores 10 and shows 10.
			SetValue(CountValueTextProperty,
				Utils.SizeTextCreateUtil.ConvertViewStringFormatUnit(this.CountValue, this.SizeUnitType));
		}

		private void SetFocus(object sender, RoutedEventArgs e)
		{
			// Focus given to the control itself is passed on to the inner text box.
			this.numericTextBox.Focus();
		}

		private void RepeatButtonMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// The pointer entering or leaving a repeat button resets acceleration.
			this.ResetRepeatCount();
		}

		private void ResetRepeatCount()
		{
			this.UpDownRepeatCount = 0;
			this.UpDownKeyRepeatCount = 0;
			this.StepValueWeight = 1;
		}

		/// <summary>
		/// Works on the step count, not the value: CountValue 12.0 with StepValue 0.1 gives "120".
		/// Tiers are checked from highest down and only the highest reached is tried. Weights 5 and
		/// 10 need a last digit of 0, while 50 and 100 need three or more digits with a tens digit
		/// of 0. A failed check keeps the old weight, so with "120", 70 repeats give 10 and 120
		/// repeats still leave 10.
		/// </summary>
		private void UpdateStepValuWeight()
		{
			string value = Math.Abs((int)Math.Round(this.CountValue / this.StepValue)).ToString();
			if ((this.UpDownRepeatCount >= CountToWeightUp100)
				|| (this.UpDownKeyRepeatCount >= KeyCountToWeightUp100))
			{
				if ((value.Length > 2) && (value[value.Length - 2] == '0'))
				{
					this.StepValueWeight = 100;
				}
			}
			else if ((this.UpDownRepeatCount >= CountToWeightUp50)
				|| (this.UpDownKeyRepeatCount >= KeyCountToWeightUp50))
			{
				if ((value.Length > 2) && (value[value.Length - 2] == '0'))
				{
					this.StepValueWeight = 50;
				}
			}
			else if ((this.UpDownRepeatCount >= CountToWeightUp10)
				|| (this.UpDownKeyRepeatCount >= KeyCountToWeightUp10))
			{
				if ((value.Length > 1) && (value[value.Length - 1] == '0'))
				{
					this.StepValueWeight = 10;
				}
			}
			else if ((this.UpDownRepeatCount >= CountToWeightUp5) 
				|| (this.UpDownKeyRepeatCount >= KeyCountToWeightUp5))
			{
				if ((value.Length > 1) && (value[value.Length - 1] == '0'))
				{
					this.StepValueWeight = 5;
				}
			}
		}
	}
}
