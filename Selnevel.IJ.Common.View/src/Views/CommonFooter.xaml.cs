/*
 * Builds a footer bar of up to four buttons: a main button plus left, middle and right sub
 * buttons. Dependency properties on the control drive each button's text, visibility, default
 * state and keyboard focus, and also the main button's look. Each property is registered through
 * RegisterDependency, whose switch picks the default value and whether OnDependencyPropertyChanged
 * is attached; that callback copies the new value onto the matching named child element. The
 * Loaded handler picks the initial focus and hands each button's bind name to its text element,
 * while the public Set/Clear methods manage each text element's binding. IsPriorityMode swaps the
 * whole control's Style between two resources.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Selnevel.IJ.Common.ViewModel.Base;

namespace Selnevel.IJ.Common.View.Views
{
	/// <summary>
	/// CommonFooter.xaml 的交互逻辑
	/// </summary>
	public partial class CommonFooter : CommonControlBase
	{
		/// <summary>
		/// Every DependencyProperty field is created during static initialization by
		/// RegisterDependency, so the string passed in must match both a case in its switch and the
		/// name OnDependencyPropertyChanged compares against; otherwise the value is stored but
		/// never reaches a button.
		/// </summary>
		public static readonly DependencyProperty MainButtonBackgroundProperty =
			RegisterDependency<Brush>("MainButtonBackground");

		public static readonly DependencyProperty MainButtonForegroundProperty =
			RegisterDependency<Brush>("MainButtonForeground");

		/// <summary>
		/// Like the other wrappers, this only reads and writes the dependency property; the change
		/// callback, not this setter, copies the value to mainButton, so a binding that sets the
		/// property directly has the same effect.
		/// </summary>
		public Brush MainButtonBackground
		{
			get { return (Brush)GetValue(MainButtonBackgroundProperty); }
			set { SetValue(MainButtonBackgroundProperty, value); }
		}

		public Brush MainButtonForeground
		{
			get { return (Brush)GetValue(MainButtonForegroundProperty); }
			set { SetValue(MainButtonForegroundProperty, value); }
		}

		/// <summary>
		/// The field name differs from the registered name "MainButtonBorderBrush"; the callback
		/// and any XAML use the registered name, so that string is what must stay in step.
		/// </summary>
		public static readonly DependencyProperty MainButtonBorderBlushProperty =
			RegisterDependency<Brush>("MainButtonBorderBrush");

		public Brush MainButtonBorderBrush
		{
			get { return (Brush)GetValue(MainButtonBorderBlushProperty); }
			set { SetValue(MainButtonBorderBlushProperty, value); }
		}

		/// <summary>
		/// Only the main button has appearance properties (background, foreground, border brush and
		/// template); the sub buttons have no such properties on this control.
		/// </summary>
		public static readonly DependencyProperty MainButtonTempleteProperty =
			RegisterDependency<ControlTemplate>("MainButtonTemplete");

		public ControlTemplate MainButtonTemplete
		{
			get
			{
				return (ControlTemplate)GetValue(MainButtonTempleteProperty);
			}
			set
			{
				SetValue(MainButtonTempleteProperty, value);
			}
		}

		/// <summary>
		/// Text values are written into the text elements inside each button (mainButtonText and so
		/// on), not into the buttons' Content; a null here ends up as null Text on that element.
		/// </summary>
		public static readonly DependencyProperty MainButtonTextProperty =
			RegisterDependency<string>("MainButtonText");

		public static readonly DependencyProperty SubLeftButtonTextProperty =
			RegisterDependency<string>("SubLeftButtonText");

		public static readonly DependencyProperty SubMiddleButtonTextProperty =
			RegisterDependency<string>("SubMiddleButtonText");

		public static readonly DependencyProperty SubRightButtonTextProperty =
			RegisterDependency<string>("SubRightButtonText");

		public string MainButtonText
		{
			get { return (string)GetValue(MainButtonTextProperty); }
			set { SetValue(MainButtonTextProperty, value); }
		}

		public string SubLeftButtonText
		{
			get { return (string)GetValue(SubLeftButtonTextProperty); }
			set { SetValue(SubLeftButtonTextProperty, value); }
		}

		public string SubMiddleButtonText
		{
			get { return (string)GetValue(SubMiddleButtonTextProperty); }
			set { SetValue(SubMiddleButtonTextProperty, value); }
		}

		public string SubRightButtonText
		{
			get { return (string)GetValue(SubRightButtonTextProperty); }
			set { SetValue(SubRightButtonTextProperty, value); }
		}

		/// <summary>
		/// Visibility flags default to true for the main button and false for the three sub
		/// buttons; WPF runs a change callback only when the effective value changes, so these
		/// defaults are never pushed to the buttons, which keep the visibility they were created
		/// with until a different value is set.
		/// </summary>
		public static readonly DependencyProperty IsMainButtonVisibleProperty =
			RegisterDependency<bool>("IsMainButtonVisible");

		public static readonly DependencyProperty IsSubLeftButtonVisibleProperty =
			RegisterDependency<bool>("IsSubLeftButtonVisible");

		public static readonly DependencyProperty IsSubMiddleButtonVisibleProperty =
			RegisterDependency<bool>("IsSubMiddleButtonVisible");

		public static readonly DependencyProperty IsSubRightButtonVisibleProperty =
			RegisterDependency<bool>("IsSubRightButtonVisible");

		public bool IsMainButtonVisible
		{
			get { return (bool)GetValue(IsMainButtonVisibleProperty); }
			set { SetValue(IsMainButtonVisibleProperty, value); }
		}

		public bool IsSubLeftButtonVisible
		{
			get { return (bool)GetValue(IsSubLeftButtonVisibleProperty); }
			set { SetValue(IsSubLeftButtonVisibleProperty, value); }
		}

		public bool IsSubMiddleButtonVisible
		{
			get { return (bool)GetValue(IsSubMiddleButtonVisibleProperty); }
			set { SetValue(IsSubMiddleButtonVisibleProperty, value); }
		}

		public bool IsSubRightButtonVisible
		{
			get { return (bool)GetValue(IsSubRightButtonVisibleProperty); }
			set { SetValue(IsSubRightButtonVisibleProperty, value); }
		}

		/// <summary>
		/// Of the four commands, only MainButtonCommand is registered with the change callback; the
		/// three sub-button commands are stored on the control, but this class's code never copies
		/// them onto a button.
		/// </summary>
		public static readonly DependencyProperty MainButtonCommandProperty =
			RegisterDependency<CommandExecutor>("MainButtonCommand");

		public static readonly DependencyProperty SubLeftButtonCommandProperty =
			RegisterDependency<CommandExecutor>("SubLeftButtonCommand");

		public static readonly DependencyProperty SubMiddleButtonCommandProperty =
			RegisterDependency<CommandExecutor>("SubMiddleButtonCommand");

		public static readonly DependencyProperty SubRightButtonCommandProperty =
			RegisterDependency<CommandExecutor>("SubRightButtonCommand");

		public CommandExecutor MainButtonCommand
		{
			get
			{
				return (CommandExecutor)GetValue(MainButtonCommandProperty);
			}
			set
			{
				SetValue(MainButtonCommandProperty, value);
			}
		}

		public CommandExecutor SubLeftButtonCommand
		{
			get
			{
				return (CommandExecutor)GetValue(SubLeftButtonCommandProperty);
			}
			set
			{
				SetValue(SubLeftButtonCommandProperty, value);
			}
		}

		public CommandExecutor SubMiddleButtonCommand
		{
			get
			{
				return (CommandExecutor)GetValue(SubMiddleButtonCommandProperty);
			}
			set
			{
				SetValue(SubMiddleButtonCommandProperty, value);
			}
		}

		public CommandExecutor SubRightButtonCommand
		{
			get
			{
				return (CommandExecutor)GetValue(SubRightButtonCommandProperty);
			}
			set
			{
				SetValue(SubRightButtonCommandProperty, value);
			}
		}

		/// <summary>
		/// IsDefault on a WPF Button makes it respond to Enter; nothing here stops several buttons
		/// from being default at once, and as with the visibility flags, the true/false defaults
		/// are not pushed until a value changes.
		/// </summary>
		public static readonly DependencyProperty IsMainButtonDefaultProperty =
			RegisterDependency<bool>("IsMainButtonDefault");

		public static readonly DependencyProperty IsSubLeftButtonDefaultProperty =
			RegisterDependency<bool>("IsSubLeftButtonDefault");

		public static readonly DependencyProperty IsSubMiddleButtonDefaultProperty =
				RegisterDependency<bool>("IsSubMiddleButtonDefault");

		public static readonly DependencyProperty IsSubRightButtonDefaultProperty =
			RegisterDependency<bool>("IsSubRightButtonDefault");

		public bool IsMainButtonDefault
		{
			get
			{
				return (bool)GetValue(IsMainButtonDefaultProperty);
			}
			set
			{
				SetValue(IsMainButtonDefaultProperty, value);
			}
		}

		public bool IsSubLeftButtonDefault
		{
			get
			{
				return (bool)GetValue(IsSubLeftButtonDefaultProperty);
			}
			set
			{
				SetValue(IsSubLeftButtonDefaultProperty, value);
			}
		}

		public bool IsSubMiddleButtonDefault
		{
			get
			{
				return (bool)GetValue(IsSubMiddleButtonDefaultProperty);
			}
			set
			{
				SetValue(IsSubMiddleButtonDefaultProperty, value);
			}
		}

		public bool IsSubRightButtonDefault
		{
			get
			{
				return (bool)GetValue(IsSubRightButtonDefaultProperty);
			}
			set
			{
				SetValue(IsSubRightButtonDefaultProperty, value);
			}
		}

		/// <summary>
		/// The focus flags act at two moments: the change callback focuses a button when its flag
		/// becomes true, and OnLoaded focuses the first true flag in main, left, middle, right
		/// order. Turning a flag to false moves no focus.
		/// </summary>
		public static readonly DependencyProperty IsDefaultFocusOnMainProperty =
			RegisterDependency<bool>("IsDefaultFocusOnMain");

		public static readonly DependencyProperty IsDefaultFocusOnSubLeftProperty =
			RegisterDependency<bool>("IsDefaultFocusOnSubLeft");

		public static readonly DependencyProperty IsDefaultFocusOnSubMiddleProperty =
				RegisterDependency<bool>("IsDefaultFocusOnSubMiddle");

		public static readonly DependencyProperty IsDefaultFocusOnSubRightProperty =
			RegisterDependency<bool>("IsDefaultFocusOnSubRight");

		public bool IsDefaultFocusOnMain
		{
			get
			{
				return (bool)GetValue(IsDefaultFocusOnMainProperty);
			}
			set
			{
				SetValue(IsDefaultFocusOnMainProperty, value);
			}
		}

		public bool IsDefaultFocusOnSubLeft
		{
			get
			{
				return (bool)GetValue(IsDefaultFocusOnSubLeftProperty);
			}
			set
			{
				SetValue(IsDefaultFocusOnSubLeftProperty, value);
			}
		}

		public bool IsDefaultFocusOnSubMiddle
		{
			get
			{
				return (bool)GetValue(IsDefaultFocusOnSubMiddleProperty);
			}
			set
			{
				SetValue(IsDefaultFocusOnSubMiddleProperty, value);
			}
		}

		public bool IsDefaultFocusOnSubRight
		{
			get
			{
				return (bool)GetValue(IsDefaultFocusOnSubRightProperty);
			}
			set
			{
				SetValue(IsDefaultFocusOnSubRightProperty, value);
			}
		}

		/// <summary>
		/// The enable flags default to true and have no change callback, so setting them has no
		/// effect through this class's code; anything that uses them must read or bind to them
		/// directly.
		/// </summary>
		public static readonly DependencyProperty IsMainButtonEnableProperty =
			RegisterDependency<bool>("IsMainButtonEnable");

		public static readonly DependencyProperty IsSubLeftButtonEnableProperty =
			RegisterDependency<bool>("IsSubLeftButtonEnable");

		public static readonly DependencyProperty IsSubMiddleButtonEnableProperty =
			RegisterDependency<bool>("IsSubMiddleButtonEnable");

		public static readonly DependencyProperty IsSubRightButtonEnableProperty =
				RegisterDependency<bool>("IsSubRightButtonEnable");

		public bool IsMainButtonEnable
		{
			get
			{
				return (bool)GetValue(IsMainButtonEnableProperty);
			}
			set
			{
				SetValue(IsMainButtonEnableProperty, value);
			}
		}

		public bool IsSubLeftButtonEnable
		{
			get
			{
				return (bool)GetValue(IsSubLeftButtonEnableProperty);
			}
			set
			{
				SetValue(IsSubLeftButtonEnableProperty, value);
			}
		}

		public bool IsSubMiddleButtonEnable
		{
			get
			{
				return (bool)GetValue(IsSubMiddleButtonEnableProperty);
			}
			set
			{
				SetValue(IsSubMiddleButtonEnableProperty, value);
			}
		}

		public bool IsSubRightButtonEnable
		{
			get
			{
				return (bool)GetValue(IsSubRightButtonEnableProperty);
			}
			set
			{
				SetValue(IsSubRightButtonEnableProperty, value);
			}
		}

		/// <summary>
		/// Defaults to true with a callback, so the first change to false applies
		/// NoPriorityCommonFooter, and the Priority style is applied only when the value is later
		/// set back to true.
		/// </summary>
		public static readonly DependencyProperty IsPriorityModeProperty =
			RegisterDependency<bool>("IsPriorityMode");

		public bool IsPriorityMode
		{
			get
			{
				return (bool)GetValue(IsPriorityModeProperty);
			}
			set
			{
				SetValue(IsPriorityModeProperty, value);
			}
		}

		/// <summary>
		/// These are plain CLR properties rather than dependency properties and are read only in
		/// OnLoaded, so a value set after the control has loaded reaches the text element only at
		/// the next Loaded event.
		/// </summary>
		public string MainButtonBindStrPropertyName { get; set; } = String.Empty;

		public string SubLeftButtonBindStrPropertyName { get; set; } = String.Empty;

		public string SubMiddleButtonBindStrPropertyName { get; set; } = String.Empty;

		public string SubRightButtonBindStrPropertyName { get; set; } = String.Empty;

		public CommonFooter()
		{
			// Creates the named elements (mainButton, the sub buttons and their text elements)
			// that OnDependencyPropertyChanged and OnLoaded write to.
			InitializeComponent();
			// WPF can raise Loaded more than once, for example when the control is removed from
			// and re-added to a visual tree, so the focus choice and bind-name copying repeat each
			// time.
			Loaded += this.OnLoaded;
		}

		/// <summary>
		/// Returns a registration for the named property with typeof(T) as its type and
		/// CommonFooter as owner; the switch only chooses the default value and whether
		/// OnDependencyPropertyChanged is attached. DependencyProperty.Register throws if the same
		/// name is registered twice on CommonFooter, so each name may be passed only once.
		/// </summary>
		private static DependencyProperty RegisterDependency<T>(string propertyName)
		{
			switch (propertyName)
			{
				// The brush, template, text and main-command cases all use default(T), which is
				// null for these reference types, together with the change callback.
				case "MainButtonBackground":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(default(T),
							OnDependencyPropertyChanged));
				case "MainButtonForeground":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(default(T),
							OnDependencyPropertyChanged));
				case "MainButtonBorderBrush":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(default(T),
							OnDependencyPropertyChanged));
				case "MainButtonTemplete":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(default(T),
							OnDependencyPropertyChanged));
				case "MainButtonText":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(default(T),
							OnDependencyPropertyChanged));
				case "SubLeftButtonText":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(default(T),
							OnDependencyPropertyChanged));
				case "SubRightButtonText":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(default(T),
							OnDependencyPropertyChanged));
				case "SubMiddleButtonText":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(default(T),
							OnDependencyPropertyChanged));
				// The bool cases box a literal true or false as the default, and that literal must
				// match T, since Register rejects a default whose type differs from the property
				// type. Example: "IsMainButtonVisible" with T = bool gets default true.
				case "IsMainButtonVisible":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(true,
							OnDependencyPropertyChanged));
				case "IsSubLeftButtonVisible":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(false,
							OnDependencyPropertyChanged));
				case "IsSubRightButtonVisible":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(false,
							OnDependencyPropertyChanged));
				case "IsSubMiddleButtonVisible":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(false,
							OnDependencyPropertyChanged));
				case "MainButtonCommand":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(default(T),
							OnDependencyPropertyChanged));
				// The three sub-button commands get no callback, so their changes are kept only in
				// the property store.
				case "SubLeftButtonCommand":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(default(T)));
				case "SubRightButtonCommand":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(default(T)));
				case "SubMiddleButtonCommand":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(default(T)));
				case "IsMainButtonDefault":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(true,
							OnDependencyPropertyChanged));
				case "IsSubLeftButtonDefault":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(false,
							OnDependencyPropertyChanged));
				case "IsSubRightButtonDefault":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(false,
							OnDependencyPropertyChanged));
				case "IsSubMiddleButtonDefault":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(false,
							OnDependencyPropertyChanged));
				case "IsDefaultFocusOnMain":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(true,
							OnDependencyPropertyChanged));
				case "IsDefaultFocusOnSubLeft":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(false,
							OnDependencyPropertyChanged));
				case "IsDefaultFocusOnSubMiddle":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(false,
							OnDependencyPropertyChanged));
				case "IsDefaultFocusOnSubRight":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(false,
							OnDependencyPropertyChanged));
				// The enable cases get default true and no callback.
				case "IsMainButtonEnable":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(true));
				case "IsSubLeftButtonEnable":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(true));
				case "IsSubRightButtonEnable":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(true));
				case "IsSubMiddleButtonEnable":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(true));
				// With default true, the callback first fires when the property changes to false.
				case "IsPriorityMode":
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(true,
							OnDependencyPropertyChanged));
				// Any name not listed above gets default(T) and no callback, so its value would
				// never be forwarded to a child element.
				default:
					return DependencyProperty.Register(propertyName,
						typeof(T), typeof(CommonFooter), new FrameworkPropertyMetadata(default(T)));
			}
		}

		/// <summary>
		/// 触发监听属性
		/// </summary>
		private static void OnDependencyPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			// A single change callback serves every property registered with it: it matches
			// e.Property.Name against the registered names and copies the control's current value
			// onto the matching child element. The checks are independent ifs, but the names are
			// distinct, so one change hits at most one branch. The `as` cast and null check keep
			// it from acting on any other DependencyObject.
			CommonFooter control = obj as CommonFooter;

			if (control != null)
			{
				// Each branch reads back through the wrapper property rather than e.NewValue; both
				// give the same effective value at this point.
				if (e.Property.Name == "MainButtonBackground")
				{
					control.mainButton.Background = control.MainButtonBackground;
				}

				if (e.Property.Name == "MainButtonForeground")
				{
					control.mainButton.Foreground = control.MainButtonForeground;
				}

				// The comparison uses the registered name "MainButtonBorderBrush", which is what
				// e.Property.Name returns, not the field name.
				if (e.Property.Name == "MainButtonBorderBrush")
				{
					control.mainButton.BorderBrush = control.MainButtonBorderBrush;
				}

				if (e.Property.Name == "MainButtonTemplete")
				{
					control.mainButton.Template = control.MainButtonTemplete;
				}

				if (e.Property.Name == "MainButtonText")
				{
					control.mainButtonText.Text = control.MainButtonText;
				}

				if (e.Property.Name == "SubLeftButtonText")
				{
					control.subLeftButtonText.Text = control.SubLeftButtonText;
				}

				if (e.Property.Name == "SubMiddleButtonText")
				{
					control.subMiddleButtonText.Text = control.SubMiddleButtonText;
				}

				if (e.Property.Name == "SubRightButtonText")
				{
					control.subRightButtonText.Text = control.SubRightButtonText;
				}

				// Only the main button's Command is set from here.
				if (e.Property.Name == "MainButtonCommand")
				{
					control.mainButton.Command = control.MainButtonCommand;
				}

				// false maps to Hidden, not Collapsed, so a hidden button keeps its layout space
				// and the other buttons stay where they are. Example: setting
				// IsSubLeftButtonVisible to false leaves an empty gap where the left button was.
				if (e.Property.Name == "IsMainButtonVisible")
				{
					control.mainButton.Visibility = control.IsMainButtonVisible
						? Visibility.Visible : Visibility.Hidden;
				}

				if (e.Property.Name == "IsSubLeftButtonVisible")
				{
					control.subLeftButton.Visibility = control.IsSubLeftButtonVisible
						? Visibility.Visible : Visibility.Hidden;
				}

				if (e.Property.Name == "IsSubRightButtonVisible")
				{
					control.subRightButton.Visibility = control.IsSubRightButtonVisible
						? Visibility.Visible : Visibility.Hidden;
				}

				if (e.Property.Name == "IsSubMiddleButtonVisible")
				{
					control.subMiddleButton.Visibility = control.IsSubMiddleButtonVisible
						? Visibility.Visible : Visibility.Hidden;
				}

				// The value is passed through as is, so two buttons can both be default if both
				// flags are true.
				if (e.Property.Name == "IsMainButtonDefault")
				{
					control.mainButton.IsDefault = control.IsMainButtonDefault;
				}

				if (e.Property.Name == "IsSubLeftButtonDefault")
				{
					control.subLeftButton.IsDefault = control.IsSubLeftButtonDefault;
				}

				if (e.Property.Name == "IsSubMiddleButtonDefault")
				{
					control.subMiddleButton.IsDefault = control.IsSubMiddleButtonDefault;
				}

				if (e.Property.Name == "IsSubRightButtonDefault")
				{
					control.subRightButton.IsDefault = control.IsSubRightButtonDefault;
				}

				// Only a change to true moves focus; the focus flags are not mutually exclusive,
				// so if two are set true in turn, the last one set gets the final Keyboard.Focus
				// call.
				if (e.Property.Name == "IsDefaultFocusOnMain" && control.IsDefaultFocusOnMain)
				{
					Keyboard.Focus(control.mainButton);
				}

				if (e.Property.Name == "IsDefaultFocusOnSubLeft" && control.IsDefaultFocusOnSubLeft)
				{
					Keyboard.Focus(control.subLeftButton);
				}

				if (e.Property.Name == "IsDefaultFocusOnSubMiddle" && control.IsDefaultFocusOnSubMiddle)
				{
					Keyboard.Focus(control.subMiddleButton);
				}

				if (e.Property.Name == "IsDefaultFocusOnSubRight" && control.IsDefaultFocusOnSubRight)
				{
					Keyboard.Focus(control.subRightButton);
				}

				// FindResource searches upward from this control to the application resources and
				// throws if the key is not found; if the resource is not a Style, the `as` cast
				// yields null and clears the control's Style.
				if (e.Property.Name == "IsPriorityMode")
				{
					if (!control.IsPriorityMode)
					{
						control.Style = control.FindResource("NoPriorityCommonFooter") as Style;
					}
					else
					{
						control.Style = control.FindResource("PriorityCommonFooter") as Style;
					}
				}
			}
		}

		/// <summary>
		/// 设置左按钮的字符串绑定
		/// </summary>
		public void SetSubLeftButtonTextBinding(string propertyName, string subPropertyName)
		{
			// Forwards both names to the text element's own SetTextBinding; this class keeps no
			// record of the binding.
			this.subLeftButtonText.SetTextBinding(propertyName, subPropertyName);
		}

		/// <summary>
		/// 设置中间按钮的字符串绑定
		/// </summary>
		public void SetSubMiddleButtonTextBinding(string propertyName, string subPropertyName)
		{
			this.subMiddleButtonText.SetTextBinding(propertyName, subPropertyName);
		}

		/// <summary>
		/// 设置右按钮的字符串绑定
		/// </summary>
		public void SetSubRightButtonTextBinding(string propertyName, string subPropertyName)
		{
			this.subRightButtonText.SetTextBinding(propertyName, subPropertyName);
		}

		/// <summary>
		/// 设置主按钮的字符串绑定
		/// </summary>
		public void SetMainButtonTextBinding(string propertyName, string subPropertyName)
		{
			this.mainButtonText.SetTextBinding(propertyName, subPropertyName);
		}

		/// <summary>
		/// 清除左按钮字符串绑定
		/// </summary>
		public void ClearSubLeftButtonTextSetting()
		{
			// The binding is cleared first, then the property is set to null so the callback
			// writes null into the element's Text. If SubLeftButtonText was already null, no
			// change fires and Text stays as ClearTextBinding left it. The other Clear methods
			// follow the same order.
			this.subLeftButtonText.ClearTextBinding();
			SubLeftButtonText = null;
		}

		/// <summary>
		/// 清除中间按钮字符串绑定
		/// </summary>
		public void ClearSubMiddleButtonTextSetting()
		{
			this.subMiddleButtonText.ClearTextBinding();
			SubMiddleButtonText = null;
		}

		/// <summary>
		/// 清除右按钮字符串绑定
		/// </summary>
		public void ClearSubRightButtonTextSetting()
		{
			this.subRightButtonText.ClearTextBinding();
			SubRightButtonText = null;
		}

		/// <summary>
		/// 清除主按钮字符串绑定
		/// </summary>
		public void ClearMainButtonTextSetting()
		{
			this.mainButtonText.ClearTextBinding();
			MainButtonText = null;
		}

		/// <summary>
		/// Focus goes to at most one button, chosen in main, left, middle, right order.
		/// IsDefaultFocusOnMain defaults to true, so a sub button gets focus here only when the
		/// main flag has been set false. Example: Main false, Left true and Right true gives focus
		/// to the left button.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			if (IsDefaultFocusOnMain)
			{
				Keyboard.Focus(this.mainButton);
			}
			else if (IsDefaultFocusOnSubLeft)
			{
				Keyboard.Focus(this.subLeftButton);
			}
			else if (IsDefaultFocusOnSubMiddle)
			{
				Keyboard.Focus(this.subMiddleButton);
			}
			else if (IsDefaultFocusOnSubRight)
			{
				Keyboard.Focus(this.subRightButton);
			}

			// The bind names are copied into the text elements each time Loaded fires;
			// String.Empty is copied when none was set.
			this.subLeftButtonText.BindStringPropertyName = SubLeftButtonBindStrPropertyName;
			this.subMiddleButtonText.BindStringPropertyName = SubMiddleButtonBindStrPropertyName;
			this.subRightButtonText.BindStringPropertyName = SubRightButtonBindStrPropertyName;
			this.mainButtonText.BindStringPropertyName = MainButtonBindStrPropertyName;
		}
	}
}
