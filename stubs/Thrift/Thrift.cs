// Stand-in for Apache Thrift's classic synchronous C# runtime (Thrift, Thrift.Protocol): the base
// types a Thrift-generated struct (src/FPSAndMemoryUsage.cs) reads and writes itself through.
// The NuGet ApacheThrift package is async-only (ReadAsync/WriteAsync) and does not fit that code.
using System;

namespace Thrift
{
    public interface TBase
    {
        void Read(Protocol.TProtocol iprot);
        void Write(Protocol.TProtocol oprot);
    }

    public class TException : Exception
    {
        public TException() { }
        public TException(string message) : base(message) { }
    }
}

namespace Thrift.Protocol
{
    public enum TType : byte { Stop = 0, Void = 1, Bool = 2, Byte = 3, Double = 4, I16 = 6, I32 = 8, I64 = 10, String = 11, Struct = 12, Map = 13, Set = 14, List = 15 }

    public struct TStruct
    {
        public TStruct(string name) { Name = name; }
        public string Name { get; set; }
    }

    public struct TField
    {
        public TField(string name, TType type, short id) { Name = name; Type = type; ID = id; }
        public string Name { get; set; }
        public TType Type { get; set; }
        public short ID { get; set; }
    }

    public struct TList { public TType ElementType; public int Count; }
    public struct TSet { public TType ElementType; public int Count; }
    public struct TMap { public TType KeyType; public TType ValueType; public int Count; }

    public class TProtocolException : TException
    {
        public const int UNKNOWN = 0, INVALID_DATA = 1, NEGATIVE_SIZE = 2, SIZE_LIMIT = 3, BAD_VERSION = 4, NOT_IMPLEMENTED = 5, DEPTH_LIMIT = 6;
        public int Type { get; }
        public TProtocolException(int type) : base("Thrift protocol error " + type) { Type = type; }
        public TProtocolException(int type, string message) : base(message) { Type = type; }
    }

    /// <summary>A wire format: a struct is StructBegin, fields (FieldBegin value FieldEnd)..., FieldStop, StructEnd.</summary>
    public abstract class TProtocol
    {
        /// <summary>
        /// Unlike Apache Thrift's TProtocol, which wraps a transport given to its constructor and
        /// declares a writer for every type, this stub has no transport and declares only the I32
        /// and String writers among the value writers.
        /// </summary>
        public abstract void WriteStructBegin(TStruct struc);
        public abstract void WriteStructEnd();
        public abstract void WriteFieldBegin(TField field);
        public abstract void WriteFieldEnd();
        public abstract void WriteFieldStop();
        public abstract void WriteI32(int i32);
        public abstract void WriteString(string s);

        public abstract TStruct ReadStructBegin();
        public abstract void ReadStructEnd();
        public abstract TField ReadFieldBegin();
        public abstract void ReadFieldEnd();
        public abstract bool ReadBool();
        public abstract sbyte ReadByte();
        public abstract short ReadI16();
        public abstract int ReadI32();
        public abstract long ReadI64();
        public abstract double ReadDouble();
        public abstract string ReadString();
        public abstract TList ReadListBegin();
        public abstract void ReadListEnd();
        public abstract TSet ReadSetBegin();
        public abstract void ReadSetEnd();
        public abstract TMap ReadMapBegin();
        public abstract void ReadMapEnd();
    }

    public static class TProtocolUtil
    {
        /// <summary>Reads and drops one value of the given type, nested structs and collections included.</summary>
        public static void Skip(TProtocol prot, TType type)
        {
            switch (type)
            {
                case TType.Bool: prot.ReadBool(); break;
                case TType.Byte: prot.ReadByte(); break;
                case TType.I16: prot.ReadI16(); break;
                case TType.I32: prot.ReadI32(); break;
                case TType.I64: prot.ReadI64(); break;
                case TType.Double: prot.ReadDouble(); break;
                case TType.String: prot.ReadString(); break;
                case TType.Struct:
                    prot.ReadStructBegin();
                    while (true)
                    {
                        TField field = prot.ReadFieldBegin();
                        if (field.Type == TType.Stop) break;
                        Skip(prot, field.Type);
                        prot.ReadFieldEnd();
                    }
                    prot.ReadStructEnd();
                    break;
                case TType.List:
                    TList list = prot.ReadListBegin();
                    for (int i = 0; i < list.Count; i++) Skip(prot, list.ElementType);
                    prot.ReadListEnd();
                    break;
                case TType.Set:
                    TSet set = prot.ReadSetBegin();
                    for (int i = 0; i < set.Count; i++) Skip(prot, set.ElementType);
                    prot.ReadSetEnd();
                    break;
                case TType.Map:
                    TMap map = prot.ReadMapBegin();
                    for (int i = 0; i < map.Count; i++) { Skip(prot, map.KeyType); Skip(prot, map.ValueType); }
                    prot.ReadMapEnd();
                    break;
                default: throw new TProtocolException(TProtocolException.INVALID_DATA, "unknown type " + type);
            }
        }
    }
}
