/*
 * Names serializer formats, with Undefined as the default value 0, and declares RawSerialize and
 * RawDeserialize as a string round trip for one type T.
 */
using System;

namespace PRIVITIA.Welfare.Common.Configuration
{
    public enum SerializerType
    {
        Undefined,
        Xml,
        Json
    }

    public interface ISerializer<T>
    {
        string RawSerialize(T t);
        T RawDeserialize(String data);
    }
}
