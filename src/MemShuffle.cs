/*
 * Keeps numeric and string values in memory only in encoded form, with each holder owning its own
 * random key and decoding on every read. Numeric holders pass the raw bits of a value through the
 * native en_value_* call with their key on write, and through de_value_* on read. Explicit-layout
 * unions let signed, float and sub-word views share one unsigned integer, which is the only thing
 * handed to the native calls. The ParamS_* classes wrap those holders behind one typed Value
 * property, while strings use a byte-wise XOR with a 4-byte key. A read returns the written value
 * only if de_value_* undoes en_value_* for the same key.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Random = UnityEngine.Random;

/// <summary>
/// Outer container: every holder and union is nested here, and the nested classes reach the private
/// native functions through the MemShuffle prefix.
/// </summary>
public class MemShuffle
{
    //  Shuffle
    [DllImport("ChronicleNUtils")]
    static extern Byte en_value_byte([In]Byte a, [In]Byte b);
    [DllImport("ChronicleNUtils")]
    static extern Byte de_value_byte([In]Byte a, [In]Byte b);
    [DllImport("ChronicleNUtils")]
    static extern UInt16 en_value_ushort([In]UInt16 a, [In]UInt16 b);
    [DllImport("ChronicleNUtils")]
    static extern UInt16 de_value_ushort([In]UInt16 a, [In]UInt16 b);
    [DllImport("ChronicleNUtils")]
    static extern UInt32 en_value_uint([In]UInt32 a, [In]UInt32 b);
    [DllImport("ChronicleNUtils")]
    static extern UInt32 de_value_uint([In]UInt32 a, [In]UInt32 b);
    [DllImport("ChronicleNUtils")]
    static extern UInt64 en_value_uint64([In]UInt64 a, [In]UInt64 b);
    [DllImport("ChronicleNUtils")]
    static extern UInt64 de_value_uint64([In]UInt64 a, [In]UInt64 b);

    /// <summary>
    /// Random sources for per-instance keys: uint_rand seeds the 8-bit, 16-bit, 32-bit and string
    /// keys, and uint64_rand seeds the 64-bit ones.
    /// </summary>
    [DllImport("ChronicleNUtils")]
    public static extern UInt32 uint_rand();
    [DllImport("ChronicleNUtils")]
    public static extern UInt64 uint64_rand();



    /// <summary>
    /// Overlays a 16-bit value with its two bytes, so writing one view changes the other. On
    /// little-endian hardware byte 0 is the low byte, so 0x1234 gives index 0 = 0x34 and index 1 =
    /// 0x12.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    struct UnionValueByte16
    {
        [FieldOffset(0)]
        public UInt16 ushort_val;
        [FieldOffset(0)]
        public Byte byte0_val;
        [FieldOffset(1)]
        public Byte byte1_val;
        /// <summary>
        /// Indices outside 0..1 read as 0 and writes to them are ignored, so no exception is
        /// raised.
        /// </summary>
        public Byte this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return byte0_val;
                    case 1: return byte1_val;
                }
                return 0;
            }
            set
            {
                switch (index)
                {
                    case 0: byte0_val = value; break;
                    case 1: byte1_val = value; break;
                }
            }
        }
    };
    /// <summary>
    /// Four-byte view of a 32-bit value; on little-endian hardware 0x11223344 reads as 0x44, 0x33,
    /// 0x22, 0x11 for indices 0 to 3.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    struct UnionValueByte32
    {
        [FieldOffset(0)]
        public UInt32 uint_val;
        [FieldOffset(0)]
        public Byte byte0_val;
        [FieldOffset(1)]
        public Byte byte1_val;
        [FieldOffset(2)]
        public Byte byte2_val;
        [FieldOffset(3)]
        public Byte byte3_val;

        /// <summary>
        /// Out-of-range indices read 0 and drop writes, so Param32S_value.setValueByteArray with
        /// such an index re-encodes an unchanged value.
        /// </summary>
        public Byte this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return byte0_val;
                    case 1: return byte1_val;
                    case 2: return byte2_val;
                    case 3: return byte3_val;
                }
                return 0;
            }
            set
            {
                switch (index)
                {
                    case 0: byte0_val = value; break;
                    case 1: byte1_val = value; break;
                    case 2: byte2_val = value; break;
                    case 3: byte3_val = value; break;
                }
            }
        }
    };
    /// <summary>
    /// Splits a 32-bit value into two 16-bit halves, with index 0 at the lower address (the low
    /// half on little-endian hardware).
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    struct UnionValueUshort32
    {
        [FieldOffset(0)]
        public UInt32 uint_val;
        [FieldOffset(0)]
        public UInt16 ushort0_val;
        [FieldOffset(2)]
        public UInt16 ushort1_val;
        public UInt16 this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return ushort0_val;
                    case 1: return ushort1_val;
                }
                return 0;
            }
            set
            {
                switch (index)
                {
                    case 0: ushort0_val = value; break;
                    case 1: ushort1_val = value; break;
                }
            }
        }
    };
    /// <summary>
    /// Eight-byte view of a 64-bit value, used by Param64S_value's byte accessors; indices outside
    /// 0..7 read as 0 and ignore writes.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    struct UnionValueByte64
    {
        [FieldOffset(0)]
        public UInt64 ulong_val;
        [FieldOffset(0)]
        public Byte byte0_val;
        [FieldOffset(1)]
        public Byte byte1_val;
        [FieldOffset(2)]
        public Byte byte2_val;
        [FieldOffset(3)]
        public Byte byte3_val;
        [FieldOffset(4)]
        public Byte byte4_val;
        [FieldOffset(5)]
        public Byte byte5_val;
        [FieldOffset(6)]
        public Byte byte6_val;
        [FieldOffset(7)]
        public Byte byte7_val;
        public Byte this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return byte0_val;
                    case 1: return byte1_val;
                    case 2: return byte2_val;
                    case 3: return byte3_val;
                    case 4: return byte4_val;
                    case 5: return byte5_val;
                    case 6: return byte6_val;
                    case 7: return byte7_val;
                }
                return 0;
            }
            set
            {
                switch (index)
                {
                    case 0: byte0_val = value; break;
                    case 1: byte1_val = value; break;
                    case 2: byte2_val = value; break;
                    case 3: byte3_val = value; break;
                    case 4: byte4_val = value; break;
                    case 5: byte5_val = value; break;
                    case 6: byte6_val = value; break;
                    case 7: byte7_val = value; break;
                }
            }
        }
    };
    /// <summary>
    /// Four 16-bit slices of a 64-bit value at offsets 0, 2, 4 and 6; any other index reads 0.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    struct UnionValueUshort64
    {
        [FieldOffset(0)]
        public UInt64 ulong_val;
        [FieldOffset(0)]
        public UInt16 ushort0_val;
        [FieldOffset(2)]
        public UInt16 ushort1_val;
        [FieldOffset(4)]
        public UInt16 ushort2_val;
        [FieldOffset(6)]
        public UInt16 ushort3_val;
        public UInt16 this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return ushort0_val;
                    case 1: return ushort1_val;
                    case 2: return ushort2_val;
                    case 3: return ushort3_val;
                }
                return 0;
            }
            set
            {
                switch (index)
                {
                    case 0: ushort0_val = value; break;
                    case 1: ushort1_val = value; break;
                    case 2: ushort2_val = value; break;
                    case 3: ushort3_val = value; break;
                }
            }
        }
    };
    /// <summary>
    /// Two 32-bit halves of a 64-bit value; on little-endian hardware 0x0000000100000002 gives
    /// index 0 = 2 and index 1 = 1.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    struct UnionValueUint64
    {
        [FieldOffset(0)]
        public UInt64 ulong_val;
        [FieldOffset(0)]
        public UInt32 uint0_val;
        [FieldOffset(4)]
        public UInt32 uint1_val;
        public UInt32 this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return uint0_val;
                    case 1: return uint1_val;
                }
                return 0;
            }
            set
            {
                switch (index)
                {
                    case 0: uint0_val = value; break;
                    case 1: uint1_val = value; break;
                }
            }
        }
    }
    /// <summary>
    /// Signed counterpart of UnionValueUint64: the same halves read as Int32, so a half of
    /// 0xFFFFFFFF reads as -1.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    struct UnionValueInt64
    {
        [FieldOffset(0)]
        public UInt64 ulong_val;
        [FieldOffset(0)]
        public Int32 int0_val;
        [FieldOffset(4)]
        public Int32 int1_val;
        public Int32 this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return int0_val;
                    case 1: return int1_val;
                }
                return 0;
            }
            set
            {
                switch (index)
                {
                    case 0: int0_val = value; break;
                    case 1: int1_val = value; break;
                }
            }
        }
    }
    /// <summary>
    /// Reinterprets 16 bits as unsigned, signed or bytes without conversion, so -1 written as
    /// short_val is 0xFFFF as ushort_val.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    struct UnionValue16
    {
        [FieldOffset(0)]
        public UInt16 ushort_val;
        [FieldOffset(0)]
        public Int16 short_val;
        [FieldOffset(0)]
        public UnionValueByte16 byte_array;
    };

    /// <summary>
    /// All members share offset 0, so setting float_val to 1.0f leaves uint_val holding its IEEE
    /// bit pattern 0x3F800000. This is how floats reach the integer-only native encoder.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    struct UnionValue32
    {
        [FieldOffset(0)]
        public Int32 int_val;
        [FieldOffset(0)]
        public UInt32 uint_val;
        [FieldOffset(0)]
        public float float_val;
        [FieldOffset(0)]
        public UnionValueByte32 byte_array;
        [FieldOffset(0)]
        public UnionValueUshort32 ushort_array;
    };
    /// <summary>
    /// 64-bit counterpart: double_val, long_val and the sub-word arrays all alias ulong_val, which
    /// is the only member passed to the native calls.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    struct UnionValue64
    {
        [FieldOffset(0)]
        public Int64 long_val;
        [FieldOffset(0)]
        public UInt64 ulong_val;
        [FieldOffset(0)]
        public double double_val;
        [FieldOffset(0)]
        public UnionValueByte64 byte_array;
        [FieldOffset(0)]
        public UnionValueUshort64 ushort_array;
        [FieldOffset(0)]
        public UnionValueUint64 uint_array;
        [FieldOffset(0)]
        public UnionValueInt64 int_array;
    };
    /// <summary>
    /// Lets an SByte travel through the byte encoder: -1 stored as sbyte_val is 0xFF as byte_val.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    struct UnionValue8
    {
        [FieldOffset(0)]
        public Byte byte_val;
        [FieldOffset(0)]
        public SByte sbyte_val;
    };
    /// <summary>
    /// Holds one 8-bit value encoded with its own key. val_a holds the encoded bits and val_b the
    /// key; after a setter runs, neither holds the plain value.
    /// </summary>
    public class Param8S_value
    {
        /// <summary>
        /// Encoded storage. It stays all-zero until a setter runs, so a read before any write
        /// returns de_value_byte(0, key).
        /// </summary>
        UnionValue8 val_a;
        Byte val_b;

        public Param8S_value()
        {
            val_b = 0;
            randInit();
        }
        bool randInit()
        {
            // The key is bits 16 to 23 of a 32-bit random number: the shift drops the low 16 bits
            // and the cast keeps the next 8.
            val_b = (Byte)((MemShuffle.uint_rand()) >> 16);
            return false;
        }
        public SByte ValueSbyte
        {
            get
            {
                UnionValue8 rt_a = new UnionValue8();
                rt_a.sbyte_val = 0;
                // Decodes into the overlay's byte view so that the same bits come back out through
                // the sbyte view as a signed value.
                rt_a.byte_val = MemShuffle.de_value_byte(val_a.byte_val, val_b);
                return rt_a.sbyte_val;
            }
            set
            {
                // Writes the signed value into the overlay, then encodes its raw byte in place, so
                // the stored union ends up holding only encoded bits.
                val_a.sbyte_val = value;
                val_a.byte_val = MemShuffle.en_value_byte(val_a.byte_val, val_b);
            }
        }
        public Byte ValueByte
        {
            get
            {
                UnionValue8 rt_a = new UnionValue8();
                // Both views share one byte, so this path differs from ValueSbyte only in how the
                // decoded bits are returned.
                rt_a.byte_val = 0;
                rt_a.byte_val = MemShuffle.de_value_byte(val_a.byte_val, val_b);
                return rt_a.byte_val;
            }
            set
            {
                val_a.byte_val = value;
                val_a.byte_val = MemShuffle.en_value_byte(val_a.byte_val, val_b);
            }
        }
    };
    /// <summary>
    /// 16-bit variant of Param8S_value, with the same write-encode and read-decode cycle and an
    /// all-zero val_a before the first write.
    /// </summary>
    public class Param16S_value
    {
        UnionValue16 val_a;
        UInt16 val_b;

        public Param16S_value()
        {
            val_b = 0;
            randInit();
        }
        bool randInit()
        {
            // The key is the upper 16 bits of a 32-bit random number.
            val_b = (UInt16)((MemShuffle.uint_rand())>>16);
            return false;
        }
        public Int16 ValueShort
        {
            get
            {
                UnionValue16 rt_a = new UnionValue16();
                rt_a.short_val = 0;
                // Signed reads decode the unsigned bits and reinterpret them, so a stored -2 comes
                // back as 0xFFFE, which reads as -2.
                rt_a.ushort_val = MemShuffle.de_value_ushort(val_a.ushort_val, val_b);
                return rt_a.short_val;
            }
            set
            {
                val_a.short_val = value;
                val_a.ushort_val = MemShuffle.en_value_ushort(val_a.ushort_val, val_b);
            }
        }
        public UInt16 ValueUshort
        {
            get
            {
                UnionValue16 rt_a = new UnionValue16();
                rt_a.ushort_val = 0;
                rt_a.ushort_val = MemShuffle.de_value_ushort(val_a.ushort_val, val_b);
                return rt_a.ushort_val;
            }
            set
            {
                val_a.ushort_val = value;
                val_a.ushort_val = MemShuffle.en_value_ushort(val_a.ushort_val, val_b);
            }
        }
    }

    /// <summary>
    /// 32-bit holder shared by the int, uint and float wrappers. Whatever view is written, only
    /// uint_val is encoded, so each view reads back the bits most recently stored through any of
    /// them.
    /// </summary>
    public class Param32S_value
    {
        UnionValue32 val_a;
        UInt32 val_b;

        public Param32S_value()
        {
            val_b = 0;
            randInit();
        }
        bool randInit()
        {
            // Full 32-bit random key.
            val_b = MemShuffle.uint_rand();
            return false;
        }
        public Int32 ValueInt
        {
            get
            {
                UnionValue32 rt_a = new UnionValue32();
                rt_a.int_val = 0;
                rt_a.uint_val = MemShuffle.de_value_uint(val_a.uint_val, val_b);
                return rt_a.int_val;
            }
            set
            {
                val_a.int_val = value;
                // The int's two's-complement bits are encoded as an unsigned value, e.g. -1
                // becomes 0xFFFFFFFF before encoding.
                val_a.uint_val = MemShuffle.en_value_uint(val_a.uint_val, val_b);
            }
        }
        public UInt32 ValueUint
        {
            get
            {
                UnionValue32 rt_a = new UnionValue32();
                rt_a.uint_val = 0;
                rt_a.uint_val = MemShuffle.de_value_uint(val_a.uint_val, val_b);
                return rt_a.uint_val;
            }
            set
            {
                val_a.uint_val = value;
                val_a.uint_val = MemShuffle.en_value_uint(val_a.uint_val, val_b);
            }
        }
        public float ValueFloat
        {
            get
            {
                UnionValue32 rt_a = new UnionValue32();
                rt_a.float_val = 0;
                // The float is rebuilt from the decoded bit pattern rather than converted from an
                // integer, so fractional values survive.
                rt_a.uint_val = MemShuffle.de_value_uint(val_a.uint_val, val_b);
                return rt_a.float_val;
            }
            set
            {
                val_a.float_val = value;
                val_a.uint_val = MemShuffle.en_value_uint(val_a.uint_val, val_b);
            }
        }
        /// <summary>
        /// Decodes the whole 32-bit value and returns one byte of it. For a stored 0x11223344 on
        /// little-endian hardware, index 0 returns 0x44, and an index outside 0..3 returns 0.
        /// </summary>
        public Byte getValueByteArray(int index)
        {
            Byte rt_a = 0;
            UnionValue32 rt_b = new UnionValue32();
            rt_b.byte_array = new UnionValueByte32();
            rt_b.uint_val = MemShuffle.de_value_uint(val_a.uint_val, val_b);

            rt_a = rt_b.byte_array[index];
            return rt_a;
        }
        /// <summary>
        /// Read-modify-write: decodes, replaces one byte and re-encodes with the unchanged key, so
        /// the other three bytes keep their values. For example, 0x11223344 with index 3 set to
        /// 0xAA becomes 0xAA223344 on little-endian hardware.
        /// </summary>
        public void setValueByteArray(int index, Byte val)
        {
            UnionValue32 tmp_val = new UnionValue32();
            tmp_val.byte_array = new UnionValueByte32();
            tmp_val.uint_val = MemShuffle.de_value_uint(val_a.uint_val, val_b);
            // tmp_val is a local, so this indexer assignment changes the struct inside tmp_val
            // itself, which is what the next line re-encodes.
            tmp_val.byte_array[index] = val;
            val_a.uint_val = MemShuffle.en_value_uint(tmp_val.uint_val, val_b);
        }
    }

    /// <summary>
    /// 64-bit holder serving the long, ulong and double wrappers plus byte, unsigned 32-bit and
    /// signed 32-bit sub-views. Every accessor decodes ulong_val, and every setter re-encodes it
    /// with the same key.
    /// </summary>
    public class Param64S_value
    {
        UnionValue64 val_a;
        UInt64 val_b;

        public Param64S_value()
        {
            val_b = 0;
            randInit();
        }
        bool randInit()
        {
            // 64-bit random key from uint64_rand.
            val_b = MemShuffle.uint64_rand();
            return false;
        }
        public Int64 ValueLong
        {
            get
            {
                UnionValue64 rt_a = new UnionValue64();
                rt_a.long_val = 0;
                rt_a.ulong_val = 0;
                rt_a.uint_array = new UnionValueUint64();
                // Every earlier write in this getter targets the same 8 bytes, so this assignment
                // alone decides what long_val returns.
                rt_a.ulong_val = MemShuffle.de_value_uint64(val_a.ulong_val, val_b);
                return rt_a.long_val;
            }
            set
            {
                val_a.long_val = value;
                val_a.ulong_val = MemShuffle.en_value_uint64(val_a.ulong_val, val_b);
            }
        }
        public UInt64 ValueUlong
        {
            get
            {
                UnionValue64 rt_a = new UnionValue64();
                rt_a.ulong_val = 0;
                rt_a.uint_array = new UnionValueUint64();
                rt_a.ulong_val = MemShuffle.de_value_uint64(val_a.ulong_val, val_b);
                return rt_a.ulong_val;
            }
            set
            {
                val_a.ulong_val = value;
                val_a.ulong_val = MemShuffle.en_value_uint64(val_a.ulong_val, val_b);
            }
        }
        public double ValueDouble
        {
            get
            {
                UnionValue64 rt_a = new UnionValue64();
                rt_a.double_val = 0;
                rt_a.ulong_val = 0;
                rt_a.uint_array = new UnionValueUint64();
                rt_a.ulong_val = MemShuffle.de_value_uint64(val_a.ulong_val, val_b);
                // The cast changes nothing: double_val is already a double holding the decoded
                // bits.
                return (double)rt_a.double_val;
            }
            set
            {
                val_a.double_val = value;
                val_a.ulong_val = MemShuffle.en_value_uint64(val_a.ulong_val, val_b);
            }
        }

        public Byte getValueByteArray(int index)
        {
            Byte rt_a = 0;
            UnionValue64 rt_b = new UnionValue64();
            rt_b.ulong_val = 0;
            rt_b.uint_array = new UnionValueUint64();
            rt_b.byte_array = new UnionValueByte64();

            // Decodes after the struct assignments, so the byte indexer reads the decoded value;
            // index 0 is the lowest-addressed byte and out-of-range indices return 0.
            rt_b.ulong_val = MemShuffle.de_value_uint64(val_a.ulong_val, val_b);
            rt_a = rt_b.byte_array[index];
            return rt_a;
        }
        /// <summary>
        /// Same read-modify-write as the 32-bit version, over eight bytes; an index outside 0..7
        /// re-encodes the value unchanged.
        /// </summary>
        public void setValueByteArray(int index, Byte val)
        {
            UnionValue64 tmp_val = new UnionValue64();
            tmp_val.uint_array = new UnionValueUint64();
            tmp_val.byte_array = new UnionValueByte64();

            tmp_val.ulong_val = MemShuffle.de_value_uint64(val_a.ulong_val, val_b);
            tmp_val.byte_array[index] = val;
            val_a.ulong_val = MemShuffle.en_value_uint64(tmp_val.ulong_val, val_b);
        }
        /// <summary>
        /// Returns one 32-bit half of the decoded value. For 0x0000000500000007 on little-endian
        /// hardware, index 0 gives 7, index 1 gives 5 and any other index gives 0.
        /// </summary>
        public UInt32 getValueUintArray(int index)
        {
            UInt32 rt_a = 0;
            UnionValue64 rt_b = new UnionValue64();
            rt_b.ulong_val = 0;
            rt_b.uint_array = new UnionValueUint64();
            rt_b.ulong_val = MemShuffle.de_value_uint64(val_a.ulong_val, val_b);

            rt_a = rt_b.uint_array[index];
            return rt_a;
        }
        /// <summary>
        /// Replaces one half and re-encodes, leaving the other half untouched; an index other than
        /// 0 or 1 writes the value back unchanged.
        /// </summary>
        public void setValueUintArray(int index, UInt32 val)
        {
            UnionValue64 tmp_val = new UnionValue64();
            tmp_val.uint_array = new UnionValueUint64();
            tmp_val.ulong_val = MemShuffle.de_value_uint64(val_a.ulong_val, val_b);
            tmp_val.uint_array[index] = val;
            val_a.ulong_val = MemShuffle.en_value_uint64(tmp_val.ulong_val, val_b);
        }

        /// <summary>
        /// Signed view of the same halves, so a half holding 0xFFFFFFFF returns -1.
        /// </summary>
        public Int32 getValueIntArray(int index)
        {
            Int32 rt_a = 0;
            UnionValue64 rt_b = new UnionValue64();
            rt_b.ulong_val = 0;
            rt_b.int_array = new UnionValueInt64();
            rt_b.uint_array = new UnionValueUint64();
            rt_b.ulong_val = MemShuffle.de_value_uint64(val_a.ulong_val, val_b);
            rt_a = rt_b.int_array[index];
            return rt_a;
        }
        /// <summary>
        /// Negative inputs keep their two's-complement bits, so -1 at index 1 sets the high half to
        /// 0xFFFFFFFF.
        /// </summary>
        public void setValueIntArray(int index, Int32 val)
        {
            UnionValue64 tmp_val = new UnionValue64();
            tmp_val.int_array = new UnionValueInt64();
            tmp_val.uint_array = new UnionValueUint64();
            tmp_val.ulong_val = MemShuffle.de_value_uint64(val_a.ulong_val, val_b);
            tmp_val.int_array[index] = val;
            val_a.ulong_val = MemShuffle.en_value_uint64(tmp_val.ulong_val, val_b);
        }
    }
    /// <summary>
    /// Typed wrapper exposing one Value property. The base constructor runs before this class's
    /// constructor body and generates the key, so the value constructor encodes with that key.
    /// </summary>
    public class ParamS_sbyte : Param8S_value
    {
        /// <summary>
        /// Leaves the encoded field unwritten, so Value reads the decode of zero until assigned.
        /// </summary>
        public ParamS_sbyte() { }
        public ParamS_sbyte(SByte val)
        {
            Value = val;
        }
        public SByte Value
        {
            get
            {
                return ValueSbyte;
            }
            set
            {
                ValueSbyte = value;
            }
        }
    }
    /// <summary>
    /// Same pattern for Byte, routed through ValueByte.
    /// </summary>
    public class ParamS_byte : Param8S_value
    {
        public ParamS_byte() { }
        public ParamS_byte(Byte val)
        {
            Value = val;
        }
        public Byte Value
        {
            get
            {
                return ValueByte;
            }
            set
            {
                ValueByte = value;
            }
        }
    }
    /// <summary>
    /// Signed 16-bit wrapper; reads reinterpret the decoded bits through ValueShort.
    /// </summary>
    public class ParamS_short : Param16S_value
    {
        public ParamS_short() { }
        public ParamS_short(Int16 val)
        {
            Value = val;
        }
        public Int16 Value
        {
            get
            {
                return ValueShort;
            }
            set
            {
                ValueShort = value;
            }
        }
    }
    /// <summary>
    /// Unsigned 16-bit wrapper over ValueUshort.
    /// </summary>
    public class ParamS_ushort : Param16S_value
    {
        public ParamS_ushort() { }
        public ParamS_ushort(UInt16 val)
        {
            Value = val;
        }
        public UInt16 Value
        {
            get
            {
                return ValueUshort;
            }
            set
            {
                ValueUshort = value;
            }
        }
    }
    /// <summary>
    /// Int wrapper; ParamS_int_array builds on it.
    /// </summary>
    public class ParamS_int : Param32S_value
    {
        public ParamS_int() { }
        public ParamS_int(int val)
        {
            Value = val;
        }
        public Int32 Value
        {
            get
            {
                return ValueInt;
            }
            set
            {
                ValueInt = value;
            }
        }
    }
    /// <summary>
    /// Unsigned 32-bit wrapper over ValueUint.
    /// </summary>
    public class ParamS_uint : Param32S_value
    {
        public ParamS_uint() { }
        public ParamS_uint(uint val)
        {
            Value = val;
        }
        public UInt32 Value
        {
            get
            {
                return ValueUint;
            }
            set
            {
                ValueUint = value;
            }
        }
    }
    /// <summary>
    /// Floats pass through ValueFloat, so their bit pattern, not a converted integer, is what gets
    /// encoded.
    /// </summary>
    public class ParamS_float : Param32S_value
    {
        public ParamS_float() { }
        public ParamS_float(float val)
        {
            Value = val;
        }
        public float Value
        {
            get
            {
                return ValueFloat;
            }
            set
            {
                ValueFloat = value;
            }
        }
    }
    /// <summary>
    /// Signed 64-bit wrapper over ValueLong.
    /// </summary>
    public class ParamS_long : Param64S_value
    {
        public ParamS_long() { }
        public ParamS_long(Int64 val)
        {
            Value = val;
        }
        public Int64 Value
        {
            get
            {
                return ValueLong;
            }
            set
            {
                ValueLong = value;
            }
        }
    }
    /// <summary>
    /// Unsigned 64-bit wrapper over ValueUlong.
    /// </summary>
    public class ParamS_ulong : Param64S_value
    {
        public ParamS_ulong() { }
        public ParamS_ulong(UInt64 val)
        {
            Value = val;
        }
        public UInt64 Value
        {
            get
            {
                return ValueUlong;
            }
            set
            {
                ValueUlong = value;
            }
        }
    }
    /// <summary>
    /// Double wrapper; the 64-bit IEEE pattern is encoded through ValueDouble.
    /// </summary>
    public class ParamS_double : Param64S_value
    {
        public ParamS_double() { }
        public ParamS_double(double val)
        {
            Value = val;
        }
        public double Value
        {
            get
            {
                return ValueDouble;
            }
            set
            {
                ValueDouble = value;
            }
        }
    }
    /// <summary>
    /// Stores a string as its UTF-8 bytes XORed with a 4-byte random key that is regenerated on
    /// every assignment. Null is kept as two null arrays and read back as null.
    /// </summary>
    public class ParamS_string
    {
        Byte[] val_a;
        Byte[] val_b;

        public ParamS_string()
        {
        }
        public ParamS_string(string str)
        {
            setString(str);
        }
        void setString(string str) {
            // Null clears both arrays so that the getter's null check returns null instead of
            // decoding.
            if (str == null)
            {
                val_a = null;
                val_b = null;
                return;
            }
            Byte[] raw_str = System.Text.Encoding.UTF8.GetBytes(str);
            val_a = new Byte[raw_str.Length];
            // A new key is made on each assignment, so the same text stored twice ends up with
            // different bytes.
            val_b = new Byte[4];
            randInit();
            for (int i = 0; i < val_a.Length; i++)
            {
                // Picks the key byte for position i by cycling backwards through the key: with
                // length 4, i = 0, 1, 2, 3 give k = 3, 2, 1, 0, and then the cycle repeats.
                int k = (11 + val_b.Length - (i % val_b.Length)) % val_b.Length;
                val_a[i] = (Byte)(raw_str[i] ^ val_b[k]);
            }
        }
        bool randInit()
        {
            for (int i = 0; i < val_b.Length; i++)
            {
                // Each key byte is the low 8 bits of a fresh 32-bit random number.
                val_b[i] = (Byte)(MemShuffle.uint_rand());
            }
            return false;
        }
        public string Value
        {
            get
            {
                // Only val_a is checked because setString sets both arrays together, and the
                // default constructor leaves both null, which reads as null.
                if (val_a == null)
                {
                    return null;
                }
                Byte[] raw_str = new Byte[val_a.Length];
                for (int i = 0; i < raw_str.Length; i++)
                {
                    // Must match setString's index rule so that each byte is XORed again with the
                    // key byte it was stored with; e.g. byte 5 uses k = (11 + 4 - 1) % 4 = 2.
                    int k = (11 + val_b.Length - (i % val_b.Length)) % val_b.Length;
                    raw_str[i] = (Byte)(val_a[i] ^ val_b[k]);
                }
                // The XOR restores the exact UTF-8 bytes written, so the text round-trips; an
                // empty string yields an empty array and reads back as "".
                string str_ret = System.Text.Encoding.UTF8.GetString(raw_str);
                raw_str = null;
                return str_ret;

            }
            set
            {
                setString(value);
            }
        }
    }
    /// <summary>
    /// Fixed-size array of encoded ints, each element with its own key; the size is set once in the
    /// constructor.
    /// </summary>
    public class ParamS_int_array
    {
        ParamS_int[] val_list;

        public ParamS_int_array(int array_num)
        {
            val_list = new ParamS_int[array_num];
            for (int i = 0; i < val_list.Length; i++)
            {
                val_list[i] = new ParamS_int();
                // Writing 0 stores an encoded zero, so every element reads back 0 before its first
                // assignment instead of the decode of an unwritten field.
                val_list[i].Value = 0;
            }
        }
        /// <summary>
        /// Bounds come from the underlying array, which throws IndexOutOfRangeException outside
        /// 0..array_num-1.
        /// </summary>
        public Int32 this[int index]
        {
            get {
                return val_list[index].Value;
            }
            set
            {
                val_list[index].Value = value;
            }
        }
    }
    /// <summary>
    /// Fixed-size array of encoded strings, each element with its own key.
    /// </summary>
    public class ParamS_string_array
    {
        ParamS_string[] val_list;

        public ParamS_string_array(int array_num)
        {
            val_list = new ParamS_string[array_num];
            for (int i = 0; i < val_list.Length; i++)
            {
                // Elements start as the empty string, so an unassigned slot reads back "" rather
                // than null; assigning null later makes that slot read null.
                val_list[i] = new ParamS_string(string.Empty);
            }
        }
        public string this[int index]
        {
            get
            {
                return val_list[index].Value;
            }
            set
            {
                val_list[index].Value = value;
            }
        }
    }
};
