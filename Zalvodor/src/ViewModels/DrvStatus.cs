/*
 * Packs and unpacks a 64-bit driver status word. The word holds five 4-bit fields in bits 0–19,
 * and the bits from 20 up make up the reserved field. FromUint64 masks and shifts each nibble out,
 * and ToUint64 shifts each field back and ORs them together. For example, 0x321 decodes to dkdfm
 * 1, dktlfsmf 2 and tcesd 3.
 */
namespace Zalvodor.ViewModels
{
    internal struct DrvStatus
    {
        public ulong dkdfm;
        public ulong dktlfsmf;

        public ulong tcesd;
        public ulong tcefs;
        public ulong dkrtwrt;

        public ulong reserved;

        public static DrvStatus FromUint64(ulong uint64Val)
        {
            return new DrvStatus()
            {
                dkdfm = uint64Val & ((ulong)0b1111),
                dktlfsmf = (uint64Val & ((ulong)0b1111 << 4)) >> 4,

                tcesd = (uint64Val & ((ulong)0b1111 << 8)) >> 8,
                tcefs = (uint64Val & ((ulong)0b1111 << 12)) >> 12,
                dkrtwrt = (uint64Val & ((ulong)0b1111 << 16)) >> 16,
                reserved = (uint64Val & (~(ulong)0 << 20)) >> 20,
            };
        }

        /// <summary>
        /// Gives back the same word only when each nibble field is at most 15, since a larger value
        /// set directly overlaps the next field's bits after shifting.
        /// </summary>
        public ulong ToUint64() 
        {
            return dkdfm |
                (dktlfsmf << 4) |

                (tcesd << 8) |
                (tcefs << 12) |
                (dkrtwrt << 16) |
                (reserved << 20);
        }
    }
}
