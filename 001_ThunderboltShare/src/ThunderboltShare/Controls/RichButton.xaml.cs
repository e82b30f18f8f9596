using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using ThunderboltShare.ViewModel;

namespace ThunderboltShare.Controls
{
    public sealed partial class RichButton : UserControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(RichButton), new PropertyMetadata(null));

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register(nameof(Description), typeof(string), typeof(RichButton), new PropertyMetadata(null));

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register(nameof(Source), typeof(object), typeof(RichButton), new PropertyMetadata(null));
        
        public static readonly DependencyProperty LinkProperty =
            DependencyProperty.Register(nameof(Link), typeof(string), typeof(RichButton), new PropertyMetadata(null));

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
            get => (object)GetValue(SourceProperty);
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
                ControlGrid.Opacity = IsEnabled ? 1 : 0.4d;
            };

            Loaded += RichButton_Loaded;
        }

        private void RichButton_Loaded(object sender, RoutedEventArgs e)
        {
            if(this.Title?.Length > 30 || this.Description?.Length > 80)
            {
                this.Width += 70;
            }
        }

        public event RoutedEventHandler Click;

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Click?.Invoke(this, e);
        }
    }
}
