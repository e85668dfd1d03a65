/*
 * Holds two unrelated helpers. HashAlgorithmFunctions hashes a file named by a Uri into lowercase
 * hex, returning an "<error>…</error>" string instead of throwing. MGRSLetters stores a zone,
 * three letter indices into A–Z, easting/northing and per-zone setup values (Low, FalseNor,
 * FalseEas, Hi3), chosen by whichever of its four constructors was used. The SetLetters methods
 * derive letters from coordinates, the GetLetters methods rebuild coordinates from letters, and
 * ToMGRSString formats the result. The UTM methods need the setup from the zone constructor; the
 * UPS methods need it from a polar constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PCTransGeodeticLibrary
{
    /// <summary>
    /// The five methods differ only in algorithm. Each byte becomes two hex characters, so results
    /// are 32 (MD5), 40 (SHA1), 64 (SHA256), 96 (SHA384) or 128 (SHA512) characters long.
    /// </summary>
    public class HashAlgorithmFunctions
    {
        /// <summary>
        /// Callers must check for the "&lt;error&gt;" prefix to tell a failure from a digest, since
        /// no exception escapes. The stream is closed by the using block before formatting starts.
        /// </summary>
        public static string DoMD5(Uri FileName)
        {
            string ret = string.Empty;
            try
            {
                byte[] computedHash;
                // LocalPath requires an absolute Uri; a relative one throws
                // InvalidOperationException, which the catch turns into the error string.
                using (System.IO.FileStream myFile = System.IO.File.OpenRead(FileName.LocalPath))
                {
                    computedHash = System.Security.Cryptography.MD5.Create().ComputeHash(myFile);
                }
                System.Text.StringBuilder sb = new StringBuilder();
                for (int x = 0; x < computedHash.Length; ++x)
                {
                    // "x2" gives two lowercase, zero-padded digits per byte, e.g. 0x0A becomes
                    // "0a".
                    sb.Append(computedHash[x].ToString("x2"));
                }
                ret = sb.ToString();
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file or denied access, is reported only through
                // its message text.
                ret = string.Format("<error>{0}</error>", ex.Message);
            }
            return ret;
        }
        /// <summary>
        /// Same flow as DoMD5, using SHA-1.
        /// </summary>
        public static string DoSHA1(Uri FileName)
        {
            string ret = string.Empty;
            try
            {
                byte[] computedHash;
                using (System.IO.FileStream myFile = System.IO.File.OpenRead(FileName.LocalPath))
                {
                    computedHash = System.Security.Cryptography.SHA1.Create().ComputeHash(myFile);
                }
                System.Text.StringBuilder sb = new StringBuilder();
                for (int x = 0; x < computedHash.Length; ++x)
                {
                    sb.Append(computedHash[x].ToString("x2"));
                }
                ret = sb.ToString();
            }
            catch (Exception ex)
            {
                ret = string.Format("<error>{0}</error>", ex.Message);
            }
            return ret;
        }
        /// <summary>
        /// Same flow as DoMD5, using SHA-256.
        /// </summary>
        public static string DoSHA256(Uri FileName)
        {
            string ret = string.Empty;
            try
            {
                byte[] computedHash;
                using (System.IO.FileStream myFile = System.IO.File.OpenRead(FileName.LocalPath))
                {
                    computedHash = System.Security.Cryptography.SHA256.Create().ComputeHash(myFile);
                }
                System.Text.StringBuilder sb = new StringBuilder();
                for (int x = 0; x < computedHash.Length; ++x)
                {
                    sb.Append(computedHash[x].ToString("x2"));
                }
                ret = sb.ToString();
            }
            catch (Exception ex)
            {
                ret = string.Format("<error>{0}</error>", ex.Message);
            }
            return ret;
        }
        /// <summary>
        /// Same flow as DoMD5, using SHA-384.
        /// </summary>
        public static string DoSHA384(Uri FileName)
        {
            string ret = string.Empty;
            try
            {
                byte[] computedHash;
                using (System.IO.FileStream myFile = System.IO.File.OpenRead(FileName.LocalPath))
                {
                    computedHash = System.Security.Cryptography.SHA384.Create().ComputeHash(myFile);
                }
                System.Text.StringBuilder sb = new StringBuilder();
                for (int x = 0; x < computedHash.Length; ++x)
                {
                    sb.Append(computedHash[x].ToString("x2"));
                }
                ret = sb.ToString();
            }
            catch (Exception ex)
            {
                ret = string.Format("<error>{0}</error>", ex.Message);
            }
            return ret;
        }
        /// <summary>
        /// Same flow as DoMD5, using SHA-512.
        /// </summary>
        public static string DoSHA512(Uri FileName)
        {
            string ret = string.Empty;
            try
            {
                byte[] computedHash;
                using (System.IO.FileStream myFile = System.IO.File.OpenRead(FileName.LocalPath))
                {
                    computedHash = System.Security.Cryptography.SHA512.Create().ComputeHash(myFile);
                }
                System.Text.StringBuilder sb = new StringBuilder();
                for (int x = 0; x < computedHash.Length; ++x)
                {
                    sb.Append(computedHash[x].ToString("x2"));
                }
                ret = sb.ToString();
            }
            catch (Exception ex)
            {
                ret = string.Format("<error>{0}</error>", ex.Message);
            }
            return ret;
        }
    }
    /// <summary>
    /// Letter1–Letter3 are 0-based indices into LetDic (A=0 … Z=25). The Set and Get methods add or
    /// remove offsets so that I (8) and O (14) are skipped.
    /// </summary>
    public class MGRSLetters
    {
        public double Eas { get; set; }
        public double Nor { get; set; }
        public int Letter1 { get; set; }
        public int Letter2 { get; set; }
        public int Letter3 { get; set; }
        /// <summary>
        /// 0 marks a polar (UPS) reference: GetCMofZone treats it as polar and ToMGRSString omits
        /// it.
        /// </summary>
        public int Zone;
        public int Precision { get; set; }
        public double Band { get; set; }
        /// <summary>
        /// Set to 1.0 for polar and 0.0 otherwise, only by SetUTMBand.
        /// </summary>
        public double useUPS { get; set; }
        private double CM;
        /// <summary>
        /// First column-letter index for the current zone set or polar region; SetLettersUTM and
        /// SetLettersUPS add 100 km steps to it.
        /// </summary>
        private int Low;
        private int High;
        private int Hi3;
        /// <summary>
        /// Northing offset subtracted before choosing the row letter, and added back when
        /// rebuilding the northing.
        /// </summary>
        private double FalseNor;
        private double FalseEas;
        private double SouthLatLim;
        private double NorthLatLim;
        private double EastLonLim;
        private double WestLonLim;

        //Constants- 
        private double RND1 = 0.1;
        /// <summary>
        /// Adding RND5 before a (long) cast rounds positive values to the nearest metre. RND1
        /// nudges a value before it is divided by ONEHT and truncated, so a value that lands just
        /// below a 100 km multiple is not pushed into the square below.
        /// </summary>
        private double RND5 = 0.5;
        private double ONEHT = 100000;
        private double TWOMIL = 2000000;
        private double EIGHT = 800000;
        private double ONE3HT = 1300000;
        /// <summary>
        /// Letter indices are positions in this string; IndexOf is case-sensitive, so lowercase
        /// input gives −1.
        /// </summary>
        private string LetDic = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// Finds the set number, zone mod 6 mapped to 1–6, by trial: zone 32 matches at 2, and zone
        /// 33 matches at 3, giving Low 18 and High 25.
        /// </summary>
        public MGRSLetters(int zone, string ellipsname)
        {
            this.Zone = zone;
            this.Low = 0;
            this.High = 0;
            this.FalseNor = 0.0;

            int HemiSpere= 1;
            while (((zone - HemiSpere) / 6 * 6 + HemiSpere) != zone)
            {
                HemiSpere++;
                if (HemiSpere > 6)
                {
                    return;
                }
            }

            // E2Type 2 applies when the upper-cased ellipsoid name contains CLARK and 1880, or
            // BESSEL and 1841. It changes FalseNor for odd/even sets from 0/1,500,000 to
            // 1,000,000/500,000.
            int E2Type = 1;
            string EllUPC = ellipsname.ToUpper();
            if ((EllUPC.Contains("CLARK") && EllUPC.Contains("1880")) ||
                 (EllUPC.Contains("BESSEL") && EllUPC.Contains("1841")))
            {
                E2Type = 2;
            }

            if ((HemiSpere == 1) || (HemiSpere == 4))
            {
                this.Low = 0;
                this.High = 7;
            }
            else if ((HemiSpere == 2) || (HemiSpere == 5))
            {
                this.Low = 9;
                this.High = 17;
            }
            else if ((HemiSpere == 3) || (HemiSpere == 6))
            {
                this.Low = 18;
                this.High = 25;
            }
            

            //false Northing
            if (E2Type == 1)
            {
                this.FalseNor = 0;
                if ((HemiSpere % 2) == 0)
                {
                    this.FalseNor = 1500000;
                }
            }
            else if (E2Type == 2)
            {
                this.FalseNor = 1000000;

                if ((HemiSpere % 2) == 0)
                {
                    this.FalseNor = 500000;
                }
            }
        }

        /// <summary>
        /// Polar setup from a coordinate: the south gives Letter1 0 or 1 (A/B), the north 24 or 25
        /// (Y/Z), with the higher letter when the rounded easting reaches TWOMIL. The switch then
        /// sets the same Low/FalseEas/FalseNor/Hi3 table as the int constructor.
        /// </summary>
        public MGRSLetters(double x, double y, bool SouthPole)
        {
            this.Eas = x;
            this.Nor = y;
            this.Zone = 0;

            if (SouthPole)
            {
                this.Letter1 = 0;
                // Rounds to the nearest metre first, so 1,999,999.6 already counts as the eastern
                // side.
                if ((long)(this.Eas + RND5) >= TWOMIL)
                {
                    this.Letter1 = 1;
                }
            }
            else
            {
                //North Pole
                this.Letter1 = 24;
                if ((long)(this.Eas + RND5) >= TWOMIL)
                {
                    this.Letter1 = 25;
                }
            }
            switch (this.Letter1)
            {
                case 0:
                    {
                        this.Low = 9;
                        this.High = 25;
                        this.FalseEas = EIGHT;
                        this.FalseNor = EIGHT;
                        this.Hi3 = 25;
                        break;
                    }
                case 1:
                    {
                        this.Low = 0;
                        this.High = 17;
                        this.FalseEas = TWOMIL;
                        this.FalseNor = EIGHT;
                        this.Hi3 = 25;
                        break;
                    }
                case 24:
                    {
                        this.Low = 9;
                        this.High = 25;
                        this.FalseEas = EIGHT;
                        this.FalseNor = ONE3HT;
                        this.Hi3 = 15;
                        break;
                    }
                case 25:
                    {
                        this.Low = 0;
                        this.High = 9;
                        this.FalseEas = TWOMIL;
                        this.FalseNor = ONE3HT;
                        this.Hi3 = 15;
                        break;
                    }
            }
        }

        /// <summary>
        /// Parses a trimmed MGRS string of at least two characters. A leading letter means polar;
        /// otherwise one or two leading digits form the zone. After that, letters go to Ltrs and
        /// every other character, including an inner space, goes to Nums. Example "33UXP0512": zone
        /// 33, letters U=20, X=23, P=15, digits "05"/"12" at precision 2, giving Eas 5,000 and Nor
        /// 12,000.
        /// </summary>
        public MGRSLetters(string MGRStoDecode)
        {
            List<char> Alfa = new List<char>();
            List<char> Ltrs = new List<char>();
            List<char> Nums = new List<char>();

            string MGRS = MGRStoDecode.Trim();
            bool UPS = false;
            if (char.IsLetter(MGRS, 0))
            {
                UPS = true;
            }
            Alfa.Add(MGRS[0]);
            if (char.IsDigit(MGRS, 1))
            {
                Alfa.Add(MGRS[1]);
            }
            else
            {
                Ltrs.Add(MGRS[1]);
            }
            for (int x = 2; x < MGRS.Length; x++)
            {
                if (char.IsLetter(MGRS, x))
                {
                    Ltrs.Add(MGRS[x]);
                }
                else
                {
                    Nums.Add(MGRS[x]);
                }
            }
            if (UPS)
            {
                Zone = 0;
                Letter1 = LetDic.IndexOf(Alfa[0]);
            }
            else
            {
                string ZoneString = string.Concat(Alfa);
                int ZN = int.MaxValue;
                // An unparsable zone becomes 0, which later methods treat as polar.
                Zone = int.TryParse(ZoneString, out ZN) ? ZN : 0;
            }
            // Needs an even digit count from 2 to 10. Otherwise Eas and Nor become 0 and Precision
            // keeps its previous value.
            if ((Nums.Count <= 10) && (Nums.Count > 0) && (Nums.Count % 2 == 0))
            {
                Precision = Nums.Count / 2;
                string EasString = string.Empty;
                string NorString = string.Empty;
                int x = 0;
                foreach (char cha in Nums)
                {
                    if (x < Precision)
                    {
                        EasString += cha.ToString();
                    }
                    else
                    {
                        NorString += cha.ToString();
                    }
                    x++;
                }
                // Restores metres from truncated digits: precision 5 gives a factor of 1,
                // precision 1 a factor of 10,000.
                double mp = Math.Pow(10, 5 - Precision);
                double value = double.NaN;
                Eas = double.TryParse(EasString, out value) ? value * mp : 0;
                Nor = double.TryParse(NorString, out value) ? value * mp : 0;
            }
            else
            {
                Eas = 0;
                Nor = 0;
            }
            for (int x = 0; x < Ltrs.Count; x++)
            {
                int z = LetDic.IndexOf(Ltrs[x]);
                // For polar input the first letter was already taken as Letter1, so the remaining
                // letters fill Letter2 and Letter3; for UTM input they fill Letter1–Letter3.
                if (UPS)
                {
                    if (x == 0) { Letter2 = z; }
                    if (x == 1) { Letter3 = z; }
                }
                else
                {
                    if (x == 0) { Letter1 = z; }
                    if (x == 1) { Letter2 = z; }
                    if (x == 2) { Letter3 = z; }
                }
            }
            // Band is computed from Letter1 here; polar input only sets useUPS.
            SetUTMBand(UPS);
        }

        /// <summary>
        /// Same polar setup table as the coordinate constructor. The argument only chooses the
        /// setup; the Letter1 property is not assigned, and values other than 0, 1, 24 and 25 leave
        /// all fields at their defaults.
        /// </summary>
        public MGRSLetters(int Letter1)
        {
            if (Letter1 == 25)
            {
                this.Low = 0;
                this.High = 9;
                this.FalseEas = TWOMIL;
                this.FalseNor = ONE3HT;
                this.Hi3 = 15;
            }
            else if (Letter1 == 24)
            {
                this.Low = 9;
                this.High = 25;
                this.FalseEas = EIGHT;
                this.FalseNor = ONE3HT;
                this.Hi3 = 15;
            }
            else if (Letter1 == 1)
            {
                this.Low = 0;
                this.High = 17;
                this.FalseEas = TWOMIL;
                this.FalseNor = EIGHT;
                this.Hi3 = 25;
            }
            else if (Letter1 == 0)
            {
                this.Low = 9;
                this.High = 25;
                this.FalseEas = EIGHT;
                this.FalseNor = EIGHT;
                this.Hi3 = 25;
            }

        }

        public void GetUTMBand(double Phi)
        {
            double dHalfWidth1 = GeodeticFunctions.DtR(8.0);
            double dTotalWidth = GeodeticFunctions.DtR(80.0);
            int Zb = 0;

            // Original if statements changed to reduce rounding errors
            Zb = (int)(((Phi + dTotalWidth) / dHalfWidth1) + 2.0 + 1.0E-8); /* THE 1.0E-8 handles the 80.0S = 80.0S */

            if (Zb > 7)
            {
                Zb++;
            }

            if (Zb > 13)
            {
                Zb++;
            }

            // Clamps the top to index 23 ('X'), e.g. 84° gives 22 → 24 → 23.
            if (Zb >= 24)
            {
                Zb = 23;
            }
            //Modified for North Pole , so equator gives the correct UTM Band
            if ((Zb == 12) && (Phi == 0))
            {
                Zb = 13;
            }

            Letter1 = Zb;

            return;
        }

        public void SetUTMBand(bool UPS)
        {
            int X;
            int Y;

            X = 16;
            Y = 16;

            useUPS = 0.0;
            if (UPS)
            {
                // 'Z' is 25,'Y' is 24 'B' is 1 and 'A' is 0
                useUPS = 1.0;
                return;
            }

            Band = ((((double)Letter1) * 8.0) - X) - 80.0;
            if (Letter1 > 7)
            {
                Band -= Letter1 > 14 ? Y : Y / 2; // I skipped before J, I and O from P on
            }
        }

        /// <summary>
        /// For zones, both branches equal 6·Zone − 183, e.g. zone 1 gives −177 and zone 32 gives 9.
        /// For Zone 0 it also sets Band to −80, or 84 for Y/Z, and CM to 90, or −90 for Y/A.
        /// </summary>
        public double GetCMofZone()
        {
            if (Zone == 0)
            {
                this.Band = -80;
                if ((this.Letter1 == 24) || (this.Letter1 == 25))
                {
                    this.Band = 84;
                }
                this.CM = 90;
                if ((this.Letter1 == 24) || (this.Letter1 == 0))
                {
                    this.CM = -90;
                }
            }
            else if (Zone >= 31)
            {
                CM = ((6.0 * Zone) - 183.0);
            }
            else
            {
                CM = ((-177.0) + (6.0 * (Zone - 1)));
            }
            return CM;
        }

        /// <summary>
        /// Row letter: round the northing, reduce it modulo TWOMIL, subtract FalseNor (wrapping
        /// when negative), then divide by 100 km. Example: Nor 5,512,000 with FalseNor 0 gives
        /// 1,512,000 → 15 → 17 ('R'). Column: Low + floor(Eas/100 km) − 1, e.g. Low 0 and Eas
        /// 350,000 give 2 ('C').
        /// </summary>
        public void SetLettersUTM()
        {
            double y;
            y = (long)(Nor + RND5);
            // Exactly 10,000,000 m is moved down 1 m so it stays in the last row instead of
            // reducing to row 0.
            if ((long)(y + RND5) == (long)(10000000.0 + RND5))
            {
                y = (long)((y - 1.0) + RND5);
            }
            while (y >= TWOMIL)
            {
                y = y - TWOMIL;
            }
            y = y - FalseNor;
            if (y < 0.0)
            {
                y = y + TWOMIL;
            }
            Letter3 = (int)((y + RND1) / ONEHT); /* FOR 3RD LETTER - N-S */
            //The Letters I and O are not used in the MGRS.  They can be mistaken for the numbers 1 and 0.  If lettering goes past them increment it.
            if (Letter3 > 7)
            {
                Letter3 = Letter3 + 1;
            }
            if (Letter3 > 13)
            {
                Letter3 = Letter3 + 1;
            }
            double x;
            x = (long)Eas; /* USE ONLY INTEGER PART OF EASTING */
            // Band index 21 in zone 31 gets an easting of exactly 500,000 pulled down 1 m, and
            // both coordinates are clamped further below.
            if ((Letter1 == 21) && (Zone == 31))
            {
                if ((long)(x + RND5) == (long)(500000.0 + RND5))
                {
                    x = (long)((x - 1.0) + RND5);
                }
            }

            Letter2 = (int)(Low + ((int)((x + RND1) / ONEHT) - 1));
            if ((Low == 9) && (Letter2 > 13))
            {
                Letter2 = Letter2 + 1;
            }

            if ((Letter1 == 21) && (Zone == 31))
            {
                if ((Eas > 500000.0))
                {
                    Eas = 500000;
                }

                if (Nor > 10000000.0)
                {
                    Nor = 10000000;
                }
            }
        }
        /// <summary>
        /// Inverse of SetLettersUTM. The row letter gives the northing within a 2,000 km cycle, and
        /// the current Nor only selects which cycle: Letter3 17 gives 1,500,000, and Nor 5,400,000
        /// then yields 5,500,000. Eas is replaced by the column base, (Letter2 − Low + 1)·100 km,
        /// e.g. Low 0 and Letter2 2 give 300,000.
        /// </summary>
        public void GetLettersUTM()
        {
            double NorBase;
            double TE;
            double NOR;
            double NORTH;
            NorBase = (double)(long)((double)(long)(Nor / ONEHT) * ONEHT);
            NOR = NorBase;
            while (NOR >= TWOMIL)
            {
                NOR = NOR - TWOMIL;
            }
            NOR = (long)NOR;

            TE = (Letter3 * ONEHT) + FalseNor;
            NORTH = (Letter2 - Low + 1) * ONEHT;

            if ((Low == 9) && (Letter2 > 14))
            {
                NORTH = NORTH - ONEHT;
            }

            if (Letter3 > 14)
            {
                TE = TE - ONEHT;
            }

            if (Letter3 > 8)
            {
                TE = TE - ONEHT;
            }

            if ((double)(long)(TE + RND5) >= (double)(long)(TWOMIL + RND5))
            {
                TE = TE - TWOMIL;
            }

            TE = (long)(TE + RND5); /* To round nicely */

            TE = TE - NOR;
            if (TE < 0.0)
            {
                TE = TE + TWOMIL;
            }

            TE = (long)(NorBase + TE + RND5); /* To Round Nicely */

            Nor = TE;
            Eas = NORTH;
        }
        /// <summary>
        /// Needs FalseEas, FalseNor and Low from a polar constructor. The row comes from (Nor −
        /// FalseNor)/100 km and the column from Low + (Eas − FalseEas)/100 km, shifted past unused
        /// letters. West example: Low 9 with Eas 1,100,000 gives 12 → 15 ('P'). East example: Low 0
        /// with Eas 2,300,000 gives 3 → 5 ('F').
        /// </summary>
        public void SetLettersUPS()
        {
            double Nr;
            Nr = (long)(Nor + RND5);
            Nr = Nr - FalseNor;
            Letter3 = (int)((Nr + RND1) / ONEHT); /* FOR 3RD LETTER - N-S */

            //The Letters I and O are not used in the MGRS.  They can be mistaken for the numbers 1 and 0.  If lettering goes past them increment it.
            if (Letter3 > 7)
            {
                Letter3 = Letter3 + 1;
            }
            if (Letter3 > 13)
            {
                Letter3 = Letter3 + 1;
            }

            double Tst;
            Tst = (long)(Eas + RND5);
            Tst = Tst - FalseEas;
            Letter2 = (int)(Low + ((int)((Tst + RND1) / ONEHT)));
            //The Letters I and O are not used in the MGRS.  They can be mistaken for the numbers 1 and 0.  If lettering goes past them increment it.
            if (Eas < TWOMIL)
            {
                if (Letter2 > 11)
                {
                    Letter2 = Letter2 + 3;
                }

                if (Letter2 > 20)
                {
                    Letter2 = Letter2 + 2;
                }
            }
            if (Eas >= TWOMIL)
            {
                if (Letter2 > 2)
                {
                    Letter2 = Letter2 + 2;
                }

                if (Letter2 > 7)
                {
                    Letter2 = Letter2 + 1;
                }

                if (Letter2 > 11)
                {
                    Letter2 = Letter2 + 3;
                }
            }
        }
        /// <summary>
        /// Inverse of SetLettersUPS. Its locals shadow the properties and are copied to them at the
        /// end; Low 9 with Letter2 15 gives 600,000 + 800,000 − 300,000 = 1,100,000.
        /// </summary>
        public void GetLettersUPS()
        {
            double Nor;
            double Eas;

            Nor = (Letter3 * ONEHT) + FalseNor;
            if (Letter3 > 8)
            {
                Nor = Nor - ONEHT;
            }

            if (Letter3 > 14)
            {
                Nor = Nor - ONEHT;
            }

            Eas = ((Letter2 - Low) * ONEHT) + FalseEas;
            if (Low != 0)
            {
                if (Letter2 > 11)
                {
                    Eas = Eas - (3.0 * ONEHT);
                }

                if (Letter2 > 20)
                {
                    Eas = Eas - (2.0 * ONEHT);
                }
            }
            else if (Low == 0)
            {
                if (Letter2 > 2)
                {
                    Eas = Eas - (2.0 * ONEHT);
                }

                if (Letter2 > 8)
                {
                    Eas = Eas - ONEHT;
                }

                if (Letter2 > 11)
                {
                    Eas = Eas - (3.0 * ONEHT);
                }
            }

            this.Eas = Eas;
            this.Nor = Nor;
        }

        /// <summary>
        /// Keeps only the metres within the current 100 km square, pulls values of 99,999.5 or more
        /// down to 99,999, then truncates to Precision zero-padded digits. Example: Eas 405,123.7
        /// at precision 3 gives 5,123.7/100 → "051". Eas, Nor and Precision are overwritten; a
        /// precision outside 1–5 emits no digits.
        /// </summary>
        public string ToMGRSString(int Precision)
        {
            string zoneString;
            string letters;
            string xString;
            string yString;
            double y;
            zoneString = string.Empty;
            this.Precision = Precision;
            if (this.Zone != 0)
            {
                zoneString = this.Zone.ToString();
            }
            // Letter indices outside 0–25, such as −1 from an unknown letter, make this indexing
            // throw.
            letters = string.Concat(LetDic[this.Letter1], LetDic[Letter2], LetDic[Letter3]);
            y = Math.Pow(10, 5 - Precision);
            Eas = Eas - (Math.Floor(Eas / 100000)) * 100000;
            if (Eas >= 99999.5)
            { //Rounding issues /back conversion issues
                Eas = 99999;
            }
            long xOut = (long)(Eas / y);
            xString = string.Empty;

            if (Precision == 1 )
            {
                xString += xOut.ToString("D1");
            }

            else if (Precision == 2)
            {
                xString += xOut.ToString("D2");
            }

            else if (Precision == 3)
            {
                xString += xOut.ToString("D3");
            }

            else if (Precision == 4)
            {
                xString += xOut.ToString("D4");
            }

            else if (Precision == 5)
            {
                xString += xOut.ToString("D5");
            }

            Nor = Nor - (Math.Floor(Nor / 100000)) * 100000;
            if (Nor >= 99999.5)
            { //Rounding issues /back conversion issues
                Nor = 99999;
            }
            long yOut = (long)(Nor / y);
            yString = string.Empty;

            if (Precision == 1)
            {
                yString += yOut.ToString("D1");
            }

            else if (Precision == 2)
            {
                yString += yOut.ToString("D2");
            }

            else if (Precision == 3)
            {
                yString += yOut.ToString("D3");
            }

            else if (Precision == 4)
            {
                yString += yOut.ToString("D4");
            }

            else if (Precision == 5)
            {
                yString += yOut.ToString("D5");
            }

            return (zoneString + letters + xString + yString);
        }

    }
}
