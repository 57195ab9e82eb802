/*
 * Stores a number next to an integer encoded from its whole part, and later checks that the two
 * still agree. Each SSS method draws fresh key, key1 and key5 values from the caller's Random,
 * XORs the whole part plus key5 with a salt built from the keys, and writes a plain copy: text,
 * split text or the raw number. The matching GGG method rebuilds the encoding from that copy and
 * throws MHException with Tag unless the results agree within one; otherwise it returns the copy.
 * All state lives in the caller's ref fields, so a GGG call must use the same fields and shift
 * pattern as the SSS call that filled them.
 */
using System;
using UnityEngine;
using Random = System.Random;

namespace Utility
{
    /// <summary>
    /// Has no fields of its own; key3 is only read and never assigned, so it keeps whatever value
    /// the caller holds.
    /// </summary>
    public class SSSGGG
    {
        #region 클래스
        /// <summary>
        /// Float KeyValue동시 Check
        /// </summary>
        /// <param name="encryptedValue">encryptedValue</param>
        /// <param name="realString">realString</param>
        /// <param name="rand">rand</param>
        /// <param name="key">key</param>
        /// <param name="key1">key1</param>
        /// <param name="key3">key3</param>
        /// <param name="key5">key5</param>
        /// <param name="Tag">Tag</param>
        public static float GGGFS(
            ref Random rand,
            ref int key,
            ref int key1,
            ref int key3,
            ref int key5,
            ref int encryptedValue,
            ref string realString,
            string Tag)
        {
            // Zero or below is rejected outright, which also catches fields that were never
            // stored. With key3 at zero or above, a value below minus key5 always fails here,
            // because XOR with a non-negative salt keeps the sign bit: for example, value -40000
            // with key5 30000 gives -10000.
            if (encryptedValue <= 0)
            {
                throw new MHException(Tag);
            }

            // float.Parse throws FormatException on text it can't read, before the check runs; the
            // returned value is this parsed copy.
            float TestRealValue = float.Parse(realString);
            // Shifts bind tighter than ^ and |, so this is (key ^ (key1 << 5)) | (key3 >> 3), the
            // same salt that SSSFS builds.
            int salt = key ^ key1 << 5 | key3 >> 3;
            int encrypted = (int)(TestRealValue + key5);
            // Accepting a truncated whole part that is off by one either way lets a copy pass when
            // its text round-trip moved it across a whole number.
            if (encryptedValue != (encrypted ^ salt) &&
                encryptedValue != ((encrypted - 1) ^ salt) &&
                encryptedValue != ((encrypted + 1) ^ salt))
            {
                throw new MHException(Tag);
            }

            return TestRealValue;
        }

        public static void SSSFS(
            ref Random rand,
            ref int key,
            ref int key1,
            ref int key3,
            ref int key5,
            ref int encryptedValue,
            ref string realString,
            string Tag,
            ref float value)
        {
            // Next excludes its upper bound, so key falls in 68484..836677, key1 in 521202..988151
            // and key5 in 22222..99998.
            key = rand.Next(68484, 836678);
            key1 = rand.Next(521202, 988152);
            key5 = rand.Next(22222, 99999);

            // For example, value 2.5 with key5 30000 encodes (int)30002.5 = 30002 XOR the salt.
            encryptedValue = ((int)(value + key5)) ^ (key ^ key1 << 5 | key3 >> 3);
            // Both this ToString and float.Parse in GGGFS use the current culture.
            realString = value.ToString();
        }

        /// <summary>
        /// Float KeyValue동시 Check
        /// </summary>
        /// <param name="encryptedValue">encryptedValue</param>
        /// <param name="realString">realString</param>
        /// <param name="realDecimal">realDecimal</param>
        /// <param name="rand">rand</param>
        /// <param name="key">key</param>
        /// <param name="key1">key1</param>
        /// <param name="key3">key3</param>
        /// <param name="key5">key5</param>
        /// <param name="Tag">Tag</param>
        public static float GGGBF(
            ref Random rand,
            ref int key,
            ref int key1,
            ref int key3,
            ref int key5,
            ref int encryptedValue,
            ref string realString,
            ref string realDecimal,
            string Tag)
        {
            if (encryptedValue <= 0)
            {
                throw new MHException(Tag);
            }

            int TestRealValue = 0;
            // If realString doesn't parse, TryParse leaves 0, so the check below compares against
            // key5 alone, which normally fails.
            int.TryParse(realString, out TestRealValue);
            int salt = key ^ key1 << 5 | key3 >> 3;
            int encrypted = TestRealValue + key5;

            if (encryptedValue != (encrypted ^ salt) &&
                encryptedValue != ((encrypted - 1) ^ salt) &&
                encryptedValue != ((encrypted + 1) ^ salt))
            {
                throw new MHException(Tag);
            }

            // realDecimal isn't covered by the check; text that doesn't parse adds 0, so only the
            // whole part comes back.
            float TestRealValue2 = 0;
            float.TryParse(realDecimal, out TestRealValue2);

            float TestRealValue3 = TestRealValue + TestRealValue2;

            return TestRealValue3;
        }

        public static void SSSBF(
            ref Random rand,
            ref int key,
            ref int key1,
            ref int key3,
            ref int key5,
            ref int encryptedValue,
            ref string realString,
            ref string realDecimal,
            string Tag,
            ref float value)
        {
            key = rand.Next(68484, 836678);
            key1 = rand.Next(521202, 988152);
            key5 = rand.Next(22222, 99999);

            // The cast truncates toward zero, so 3.75 splits into 3 and 0.75, and -3.75 into -3
            // and -0.75; GGGBF adds the two parts back together.
            int intvalue = (int)value;
            float floatValue = (float)(value - intvalue);

            encryptedValue = (intvalue + key5) ^ (key ^ key1 << 5 | key3 >> 3);
            realString = intvalue.ToString();
            realDecimal = floatValue.ToString();
        }

        /// <summary>
        /// Float (key 서로 순서 틀림)
        /// </summary>
        /// <param name="encryptedValue">encryptedValue</param>
        /// <param name="realValue">realValue</param>
        /// <param name="rand">rand</param>
        /// <param name="key">key</param>
        /// <param name="key1">key1</param>
        /// <param name="key3">key3</param>
        /// <param name="key5">key5</param>
        /// <param name="Tag">Tag</param>
        public static float GGGF(
            ref Random rand,
            ref int key,
            ref int key1,
            ref int key3,
            ref int key5,
            ref int encryptedValue,
            ref float realValue,
            string Tag)
        {
            // This overload and both SSSF overloads build the salt with the shifts reversed, (key
            // ^ (key1 >> 5)) | (key3 << 3), so their encodings don't match the GGGFS, GGGBF or
            // GGGBF2 forms.
            if (encryptedValue <= 0)
            {
                throw new MHException(Tag);
            }

            int salt = key ^ key1 >> 5 | key3 << 3;
            // Checks the stored float directly, with no text copy in between; the off-by-one
            // allowance still covers truncation of realValue + key5.
            int encrypted = (int)(realValue + key5);
            if (encryptedValue != (encrypted ^ salt) &&
                encryptedValue != ((encrypted - 1) ^ salt) &&
                encryptedValue != ((encrypted + 1) ^ salt))
            {
                throw new MHException(Tag);
            }

            return realValue;
        }

        public static void SSSF(
            ref Random rand,
            ref int key,
            ref int key1,
            ref int key3,
            ref int key5,
            ref int encryptedValue,
            ref float realValue,
            ref float value)
        {
            key = rand.Next(68484, 836678);
            key1 = rand.Next(521202, 988152);
            key5 = rand.Next(22222, 99999);

            encryptedValue = ((int)(value + key5)) ^ (key ^ key1 >> 5 | key3 << 3);
            // realValue keeps the exact value, and it is what GGGF returns.
            realValue = value;
        }

        /// <summary>
        /// Double (key 서로 순서 틀림)
        /// </summary>
        /// <param name="encryptedValue">encryptedValue</param>
        /// <param name="realValue">realValue</param>
        /// <param name="rand">rand</param>
        /// <param name="key">key</param>
        /// <param name="key1">key1</param>
        /// <param name="key3">key3</param>
        /// <param name="key5">key5</param>
        /// <param name="Tag">Tag</param>
        public static double GGGF(
            ref Random rand,
            ref int key,
            ref int key1,
            ref int key3,
            ref int key5,
            ref int encryptedValue,
            ref double realValue,
            string Tag)
        {
            // Same check as the float overload but on a double copy; the encoding is still a
            // 32-bit int built from the truncated whole part.
            if (encryptedValue <= 0)
            {
                throw new MHException(Tag);
            }

            int salt = key ^ key1 >> 5 | key3 << 3;
            int encrypted = (int)(realValue + key5);
            if (encryptedValue != (encrypted ^ salt) &&
                encryptedValue != ((encrypted - 1) ^ salt) &&
                encryptedValue != ((encrypted + 1) ^ salt))
            {
                throw new MHException(Tag);
            }

            return realValue;
        }

        public static void SSSF(
            ref Random rand,
            ref int key,
            ref int key1,
            ref int key3,
            ref int key5,
            ref int encryptedValue,
            ref double realValue,
            ref double value)
        {
            key = rand.Next(68484, 836678);
            key1 = rand.Next(521202, 988152);
            key5 = rand.Next(22222, 99999);

            encryptedValue = ((int)(value + key5)) ^ (key ^ key1 >> 5 | key3 << 3);
            realValue = value;
        }

        /// <summary>
        /// Double
        /// </summary>
        /// <param name="encryptedValue">encryptedValue</param>
        /// <param name="realString">realString</param>
        /// <param name="realDecimal">realDecimal</param>
        /// <param name="rand">rand</param>
        /// <param name="key">key</param>
        /// <param name="key1">key1</param>
        /// <param name="key3">key3</param>
        /// <param name="key5">key5</param>
        /// <param name="Tag">Tag</param>
        public static double GGGBF2(
            ref Random rand,
            ref int key,
            ref int key1,
            ref int key3,
            ref int key5,
            ref long encryptedValue,
            ref string realString,
            ref string realDecimal,
            string Tag)
        {
            // The salt is worked out in int and widened to long, while the whole part plus key5 is
            // a long, so whole parts beyond the int range still encode.
            if (encryptedValue <= 0)
            {
                throw new MHException(Tag);
            }

            // long.Parse and, below, double.Parse throw on unreadable text, unlike the TryParse
            // calls in GGGBF.
            long TestRealValue = long.Parse(realString);
            long salt = key ^ key1 << 5 | key3 >> 3;
            long encrypted = TestRealValue + key5;

            if (encryptedValue != (encrypted ^ salt) &&
                encryptedValue != ((encrypted - 1) ^ salt) &&
                encryptedValue != ((encrypted + 1) ^ salt))
            {
                throw new MHException(Tag);
            }

            double TestRealValue3 = TestRealValue + double.Parse(realDecimal);

            return TestRealValue3;
        }

        public static void SSSBF2(
            ref Random rand,
            ref int key,
            ref int key1,
            ref int key3,
            ref int key5,
            ref long encryptedValue,
            ref string realString,
            ref string realDecimal,
            string Tag,
            ref double value)
        {
            key = rand.Next(68484, 836678);
            key1 = rand.Next(521202, 988152);
            key5 = rand.Next(22222, 99999);

            // Truncation toward zero splits 12.25 into 12 and 0.25; the fraction text goes to
            // realDecimal, and only 12 + key5 is encoded.
            long intvalue = (long)value;
            double floatValue = (double)(value - intvalue);

            encryptedValue = (intvalue + key5) ^ (key ^ key1 << 5 | key3 >> 3);
            realString = intvalue.ToString();
            realDecimal = floatValue.ToString();
        }
        #endregion
    }
}
