/*
 * A clickable card control whose title, description, glyph, sub text, link, source and style are
 * dependency properties, so XAML can bind or set them. The constructor loads the XAML, dims the
 * inner grid while the control is disabled, and leaves size and color changes to the Loaded
 * handler. Button_Click forwards a click as the control's own Click event.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using ThunderboltShare.ViewModel;

namespace ThunderboltShare.Controls
{
    public sealed partial class RichButton : UserControl
    {
        /// <summary>
        /// Each of these properties registers with a null default, so any value left unset reads
        /// back as null.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(RichButton), new PropertyMetadata(null));

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register(nameof(Description), typeof(string), typeof(RichButton), new PropertyMetadata(null));

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register(nameof(Source), typeof(object), typeof(RichButton), new PropertyMetadata(null));
        
        public static readonly DependencyProperty LinkProperty =
            DependencyProperty.Register(nameof(Link), typeof(string), typeof(RichButton), new PropertyMetadata(null));

        public static readonly DependencyProperty GlyphProperty =
            DependencyProperty.Register(nameof(Glyph), typeof(string), typeof(RichButton), new PropertyMetadata(null));

        public static readonly DependencyProperty StyleStringProperty =
            DependencyProperty.Register(nameof(StyleString), typeof(string), typeof(RichButton), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandSubTextProperty =
            DependencyProperty.Register(nameof(CommandSubText), typeof(string), typeof(RichButton), new PropertyMetadata(null));

        // a Segoe Fluent Icons glyph shown beside the title
        public string Glyph
        {
            get => (string)GetValue(GlyphProperty);
            set => SetValue(GlyphProperty, value);
        }

        // "Accent" gives the button the accent colors
        public string StyleString
        {
            get => (string)GetValue(StyleStringProperty);
            set => SetValue(StyleStringProperty, value);
        }

        // a smaller line under the description
        public string CommandSubText
        {
            get => (string)GetValue(CommandSubTextProperty);
            set => SetValue(CommandSubTextProperty, value);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        public object Source
        {
            get => GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public string Link
        {
            get => (string)GetValue(LinkProperty);
            set => SetValue(LinkProperty, value);
        }

        public RichButton()
        {
            this.InitializeComponent();

            this.IsEnabledChanged += (s, e) =>
            {
                // This runs on every enabled change, so the grid is at 0.4 opacity while disabled
                // and back at full opacity once re-enabled.
                ControlGrid.Opacity = IsEnabled ? 1 : 0.4d;
            };

            Loaded += RichButton_Loaded;
        }

        private void RichButton_Loaded(object sender, RoutedEventArgs e)
        {
            // A null Title or Description gives a null length, and the comparison is then false,
            // so unset text never widens the control; a 31-character title adds 70 to Width.
            if(this.Title?.Length > 30 || this.Description?.Length > 80)
            {
                this.Width += 70;
            }

            // The comparison is exact and case-sensitive, so only the string "Accent" switches to
            // the accent fill.
            if (StyleString == "Accent")
            {
                ControlGrid.Background = (Microsoft.UI.Xaml.Media.Brush)Application.Current.Resources["AccentFillColorDefaultBrush"];
                // The grid requests the theme opposite to the control's current actual theme; on a
                // dark page its content renders in the light theme.
                ControlGrid.RequestedTheme = ActualTheme == ElementTheme.Dark ? ElementTheme.Light : ElementTheme.Dark;
            }
        }

        public event RoutedEventHandler Click;

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The sender is this control rather than the inner button, and the original event args
            // pass through unchanged.
            this.Click?.Invoke(this, e);
        }
    }
}
