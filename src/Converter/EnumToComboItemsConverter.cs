/*
 * Turns an enum value into a list of ValueDescModel items for a combo box, with one item per
 * member of its type. Each label comes from the resource strings, and the converter parameter can
 * name members to leave out; only the forward direction works.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ezmemo.Model;

namespace ezmemo.Converter
{
    public sealed class EnumToComboItemsConverter : System.Windows.Data.IValueConverter
    {
        public object? Convert( object value, Type targetType, object? parameter, CultureInfo culture )
        {
            var type = value.GetType();

            // Any value that is not an enum throws here, and a null value throws on GetType above.
            if ( type.IsEnum == false )
            {
                throw new Exception( );
            }

            List<ValueDescModel> list = new List<ValueDescModel>( );
            foreach ( var item in Enum.GetValues( type ) )
            {
                // The parameter is split on runs of non-word characters, so "Low, High" drops the
                // members named exactly Low and High; with no parameter, every member is kept.
                if ( parameter == null || Regex.Split( parameter.ToString( )!, @"\W+" ).Contains( item.ToString( )) == false )
                {
                    var descKey = $"{type.Name}_{item}";
                    // The key for member Red of enum Color is "Color_Red", and a missing key falls
                    // back to "Red".
                    var description = Properties.Resources.ResourceManager.GetString( descKey ) ?? item.ToString() ;
                    list.Add(new ValueDescModel( item, description ) );
                }
            }
            return list;
        }

        public object ConvertBack( object value, Type targetType, object? parameter, CultureInfo culture )
        {
            throw new NotSupportedException( );
        }
    }
}
