/*
 * Maps a station status to the text brush used in a WPF binding: failure-type statuses give red,
 * success and no-update give blue, and anything else gives black.
 */
namespace Converters
{
    public sealed class StatusToBrushConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is cast straight to the enum, so the binding must supply a boxed
            // StatusType; a new brush is created on every call.
            switch ((StationViewModel.StatusType)value)
            {
                case StationViewModel.StatusType.AuthenticationFail:
                case StationViewModel.StatusType.IncorrectStationType:
                case StationViewModel.StatusType.NoResponse:
                case StationViewModel.StatusType.Interrupted:
                case StationViewModel.StatusType.Failed:
                case StationViewModel.StatusType.Abort:
                    return new System.Windows.Media.SolidColorBrush(global::System.Windows.Media.Colors.Red);
                case StationViewModel.StatusType.Success:
                case StationViewModel.StatusType.NoNeedToUpdate:
                    return new System.Windows.Media.SolidColorBrush(global::System.Windows.Media.Colors.Blue);
                default:
                    return new System.Windows.Media.SolidColorBrush(global::System.Windows.Media.Colors.Black);
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion is one-way; a brush is never turned back into a status.
            return null;
        }
    }
}
