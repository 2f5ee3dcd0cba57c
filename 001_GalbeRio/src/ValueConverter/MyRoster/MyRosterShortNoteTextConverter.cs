/*
 * Both Convert and ConvertBack throw NotImplementedException, so any binding that uses this
 * converter raises that exception when it converts in either direction.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;

namespace GalbeRio.ValueConverter.MyRoster
{
    public class MyRosterShortNoteTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
