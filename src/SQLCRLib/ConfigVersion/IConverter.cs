/*
 * Contract for converting a configuration object, declaring the types it accepts as input.
 */
using System;
using System.Collections.Generic;

namespace SQLCRLib.ConfigVersion
{
    public interface IConverter
    {
        List<Type> CanConvertFrom();
        object ConvertFrom(object config);
    }
}
