using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using ZenveTec.Properties;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Converter for the channel settings control.
    /// </summary>
    internal class ChannelSettingsInformationConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns <see langword="null" />, the valid <see langword="null" /> value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything other than an AudioChannelsType sequence gives null, so no tooltip is
            // shown; an empty sequence gives an empty string.
            if (value is IEnumerable<AudioChannelsType> settings)
            {
                StringBuilder tip = new();
                foreach (var setting in settings)
                {
                    switch (setting)
                    {
                        case AudioChannelsType.stereo:
                            // The separator goes before every entry but the first, so for [Stereo,
                            // Mute] the result is StereoTip, a newline, a blank line, then
                            // MuteTip, with no leading blank line.
                            if (tip.Length > 0)
                            {
                                tip.AppendLine();
                            }

                            tip.AppendLine(Resources.StereoTip);
                            break;
                        case AudioChannelsType.none:
                            if (tip.Length > 0)
                            {
                                tip.AppendLine();
                            }

                            tip.AppendLine(Resources.MuteTip);
                            break;
                        case AudioChannelsType.mono:
                            if (tip.Length > 0)
                            {
                                tip.AppendLine();
                            }

                            tip.AppendLine(Resources.MonoTip);
                            break;
                        case AudioChannelsType.audio_ext:
                            if (tip.Length > 0)
                            {
                                tip.AppendLine();
                            }

                            tip.AppendLine(Resources.ExternalTip);
                            break;
                        case AudioChannelsType.audio_int:
                            if (tip.Length > 0)
                            {
                                tip.AppendLine();
                            }

                            tip.AppendLine(Resources.InternalTip);
                            break;
                        case AudioChannelsType.mixed:
                            if (tip.Length > 0)
                            {
                                tip.AppendLine();
                            }

                            tip.AppendLine(Resources.MixedTip);
                            break;
                        default:
                            // Do nothing.
                            break;
                    }
                }

                return tip.ToString();
            }

            return null;
        }

        /// <summary>
        /// Converts a value back; not supported.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Never returns.</returns>
        /// <exception cref="System.NotSupportedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
