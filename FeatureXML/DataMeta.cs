/*
 * Defines single-bit flags and tests an integer format word against them.
 */
namespace FeatureXML
{
    public class DataMeta
    {
        public enum semafoor
        {
            nmea = 0x800,
            geocart = 0x400,
            rdnap = 0x200,
            number = 0x100,
            decdeg = 0x080,
            decmin = 0x040,
            decsec = 0x020,
            hemi = 0x010,
            abefb = 0x008,
            eH = 0x004,
            Gh = 0x002,
            rem = 0x001
        };

        public bool DataMetaCheck(int dataFormat, semafoor mf)
        {
            // True when any bit is shared: 0x0C0 with decdeg (0x080) gives true, and with rem
            // gives false.
            return ((dataFormat & (int)mf) > 0);
        }
    }
}
