/*
 * Signed integers of any length written in base 26, where the letters A to Z stand for digit
 * values 0 to 25, most significant digit first. Each instance keeps an unsigned digit string and a
 * separate sign flag. Constructors and arithmetic results pass through Normalize, so the digit
 * string never starts with A unless it is the single digit zero "A". Addition and subtraction turn
 * each mix of signs into an unsigned add or subtract of magnitudes and set the sign afterwards.
 * Subtraction uses the greater-than operator to put the larger magnitude first.
 */
using System;

namespace Base26Calculations
{
    public class Base26
    {

        /// <summary>
        /// Magnitude digits, most significant first. The sign is kept in sign_negative, and after
        /// Normalize there is no leading A unless the whole value is "A".
        /// </summary>
        private string value;
        private bool sign_negative;
        /// <summary>
        /// Shared by all instances and created on first use by Random, so every call draws from one
        /// sequence.
        /// </summary>
        static private Random autoRand;
        
        /// <summary>
        /// Starts at zero, whose normalized form is the single digit "A".
        /// </summary>
        public Base26()
        {
            value = "A";
            sign_negative = false;
            Normalize();		// make sure representation is valid
        }
        
        /// <summary>
        /// A leading minus is moved into the sign flag only when more text follows it. The rest is
        /// cleaned by Normalize, and a null input becomes the letters "NULL". Example: "-bc" gives
        /// value "BC" with sign_negative set.
        /// </summary>
        public Base26(string newval)
        {
            if (newval == null)
            {
                value = "NULL";
                sign_negative = false;
            } 
            else if (newval.Length > 1 && newval.Substring(0, 1) == "-")
            {
                value = newval.Substring(1);
                sign_negative = true;
            }
            else
            {
                value = newval;
                sign_negative = false;
            }
            Normalize();		// make sure representation is valid		
        }
        
        /// <summary>
        /// Reduces signed addition to the unsigned case. Two negatives add their magnitudes and
        /// negate the sum, and a mixed pair becomes the positive operand minus the other's
        /// magnitude. Operands are copied through ToString before changesign, so the caller's
        /// objects keep their signs.
        /// </summary>
        public static Base26 operator +(Base26 first, Base26 second)
        {
            Base26 result;
            if (first.sign_negative && second.sign_negative)
            {
                Base26 bb1 = new Base26(first.ToString());
                bb1.changesign();
                Base26 bb2 = new Base26(second.ToString());
                bb2.changesign();
                result = bb1 + bb2;
                result.changesign();
            }
            else if (first.sign_negative && !second.sign_negative)
            {
                Base26 bb1 = new Base26(first.ToString());
                bb1.changesign();
                result = second - bb1;
            }
            else if (!first.sign_negative && second.sign_negative)
            {
                Base26 bb1 = first;
                Base26 bb2 = new Base26(second.ToString());
                bb2.changesign();
                result = bb1 - bb2;
            }
            else
            {
                // operator + is for unsigned arithmetic
                string local_result = "";
                int carry = 0;
                int max_length = first.value.Length;
                if (second.value.Length > max_length)
                {
                    max_length = second.value.Length;
                }
                // Walks the digits from the least significant end and treats the missing digits of
                // the shorter operand as 0. Example: "BC"+"BBB" gives C+B=D, B+B=C, then 0+B=B, so
                // "BCD", that is 28+703=731.
                for (int i = 0; i < max_length; i++)
                {
                    int d_a = 0;
                    if (i < first.value.Length)		// is there a value?
                    {
                        d_a = first.value[first.value.Length - 1 - i] - 'A';
                    }
                    int d_b = 0;
                    if (i < second.value.Length)       // is there a value?
                    {
                        d_b = second.value[second.value.Length - 1 - i] - 'A';
                    }
                    // Each digit sum is at most 25+25+1=51, so subtracting 26 once is enough.
                    int d_result = d_a + d_b + carry;
                    carry = 0;
                    if (d_result > 25)
                    {
                        carry = 1;
                        d_result -= 26;
                    }
                    char ch = (char)('A' + (UInt16)d_result);
                    local_result = ch + local_result;
                }
                // With two digits of at most 25 plus carry, the carry is at most 1, so it adds a
                // leading "B". For example "Z"+"B" gives "BA", that is 25+1=26.
                if (carry > 0)
                {
                    char ch = (char)('A' + (UInt16)carry);
                    local_result = ch + local_result;
                }
                result = new Base26(local_result);
                result.Normalize();
            }
            return (result);
        }
        
        /// <summary>
        /// Maps each sign mix onto magnitudes in the same way as addition: -a - -b becomes -(a -
        /// b), -a - b becomes -(a + b), and a - -b becomes a + b. When both are positive and b &gt;
        /// a, the result is -(b - a), so the digit loop only subtracts a smaller or equal value.
        /// </summary>
        public static Base26 operator -(Base26 first, Base26 second)
        {
            Base26 result;
            if (first.sign_negative && second.sign_negative)
            {
                Base26 first_n = new Base26(first.ToString());
                first_n.changesign();
                Base26 second_n = new Base26(second.ToString());
                second_n.changesign();
                result = first_n - second_n;
                result.changesign();
            }
            else if (first.sign_negative && !second.sign_negative)
            {
                Base26 first_n = new Base26(first.ToString());
                first_n.changesign();
                Base26 second_n = second;
                result = first_n + second_n;
                result.changesign();
            }
            else if (!first.sign_negative && second.sign_negative)
            {
                Base26 first_n = first;
                Base26 second_n = new Base26(second.ToString());
                second_n.changesign();
                result = first_n + second_n;
            }
            else  // both first and second are positive
            {
                Base26  first_n = first;
                Base26 second_n = second;
                if (second_n > first_n)
                {
                    result = second_n - first_n;
                    result.changesign();
                }
                else
                {
                    // unsigned arithmetic
                    string local_result = "";
                    int borrow = 0;
                    int max_length = first.value.Length;
                    if (second.value.Length > max_length)
                    {
                        max_length = second.value.Length;
                    }
                    for (int i = 0; i < max_length; i++)
                    {
                        int d_a = 0;
                        if (i < first.value.Length)
                        {
                            d_a = first.value[first.value.Length - 1 - i] - 'A';
                        }
                        int d_b = 0;
                        if (i < second.value.Length)
                        {
                            d_b = second.value[second.value.Length - 1 - i] - 'A';
                        }
                        // A negative digit borrows: 26 is added here and 1 is taken from the next
                        // digit. Example: "BA"-"B" gives A-B=-1, which becomes Z with borrow 1,
                        // then B-0-1=A. That yields "AZ", which normalizes to "Z", that is
                        // 26-1=25.
                        int d_result = d_a - d_b - borrow;
                        borrow = 0;
                        if (d_result < 0)
                        {
                            borrow = 1;
                            d_result += 26;
                        }
                        char ch = (char)('A' + (UInt16)d_result);
                        local_result = ch + local_result;
                    }
                    if (borrow > 0)
                    {
                        char ch = (char)('A' + (UInt16)borrow);
                        local_result = ch + local_result;
                    }
                    result = new Base26(local_result);
                    result.Normalize();
                }
            }
            return (result);
        }
        
        /// <summary>
        /// Cleans value in place. It uppercases and trims, keeps a minus only in first position,
        /// maps digits 0 to 9 onto A to J, and replaces any other character with A. It then strips
        /// leading A's. Example: " 1x?" becomes "BXA".
        /// </summary>
        public void Normalize()
        {
            // uppercase
            value = value.ToUpper();
            value = value.Trim();
            // remove illegal characters and numbers
            string newvalue = "";
            for (int i = 0; i < value.Length; i++)
            {
                if ((value[i] == '-' && i == 0) || (value[i] >= 'A' && value[i] <= 'Z'))
                {
                    newvalue += value[i];
                }
                else if (value[i] >= '0' && value[i] <= '9')
                {
                    newvalue += (char)('A' + (value[i] - '0'));    // convert numbers to letters
                }
                else
                {
                    newvalue += "A";  // illegal, so use A
                }
            }
            value = newvalue;
            // Strip off leading A's
            while (value.Length > 1 && value.Substring(0, 1) == "A")
            {
                value = value.Substring(1);
            }
            // Reached only when value was empty to begin with, since the loop above never removes
            // the last character.
            if (value == "")
            {
                value = "A";
            }
        }

        // comparison less than operator
        public static bool operator <(Base26 first, Base26 second)
        {
            // Defined through > with the operands swapped, so both operators share one ordering.
            return second > first;
        }

        // comparison greater than operator
        public static bool operator >(Base26 first, Base26 second)
        {
            // When the signs differ, the answer is known at once: the non-negative operand is the
            // greater.
            if (!first.sign_negative && second.sign_negative)
            {
                return true;
            }
            if (first.sign_negative && !second.sign_negative)
            {
                return false;
            }
            // First we see if one value is bigger than the other without
            //  looking at sign.  THen we flip the results if signs are negative
            if (first.sign_negative && second.sign_negative)
            {
                // For two negatives the larger magnitude is the smaller number, so the magnitudes
                // are compared in swapped order. Building from value drops the sign.
                return new Base26(second.value) > new Base26(first.value);
            }
            // Normalized digit strings have no leading A, so a longer string is a larger
            // magnitude. With equal lengths the first differing letter decides, because letters
            // sort in the same order as their digit values.
            if (first.value.Length > second.value.Length)
            {
                return true;
            }
            if (first.value.Length < second.value.Length)
            {
                return false;
            }
            for (int i = 0; i < first.value.Length; i++)
            {
                if (first.value[i] > second.value[i])
                {
                    return true;
                }
                else if (first.value[i] < second.value[i])
                {
                    return false;
                }
            }
            return false;		// they are equal
        }

        public void changesign()
        {
            sign_negative = !sign_negative;		// toggle the sign
        }

        public bool is_negative()
        {
            return (sign_negative);
        }

        /// <summary>
        /// Replaces this value with a random non-negative number of nr_of_digits digits. Each digit
        /// is NextDouble()*26 truncated to 0..25. Normalize then strips leading A's, so the result
        /// can be shorter than requested, and zero digits gives "A".
        /// </summary>
        public void Random(int nr_of_digits)
        {
            if (autoRand == null)
            {
                autoRand = new Random();
            }
            sign_negative = false;
            value = "";
            for (int i = 0; i < nr_of_digits; i++)
            {
                char ch = (char)('A' + ((UInt16)(autoRand.NextDouble() * 26.0)));
                value = value + ch;
            }
            Normalize();
        }

        /// <summary>
        /// Produces the same text as ToString: the digits, with a leading minus when negative.
        /// </summary>
        public static explicit operator string(Base26 from)
        {
            if (!from.sign_negative)
            {
                return (from.value);
            }
            return ('-' + from.value);
        }

        public override string ToString()
        {
            if (sign_negative == false)
            {
                return (value);
            }
            return ('-' + value);
        }

        /// <summary>
        /// Equal only when both the digit string and the sign flag match. Because digit strings are
        /// normalized, positive values of the same number have identical strings.
        /// </summary>
        public static bool operator ==(Base26 first, Base26 second)
        {
            return (first.value == second.value && first.sign_negative == second.sign_negative);
        }

        public static bool operator !=(Base26 first, Base26 second)
        {
            return ((first == second) == false);
        }

        public override bool Equals(object other)
        {
            return (other is Base26 && this == (other as Base26));
        }

        /// <summary>
        /// Sums the character codes and negates the sum for negative values, so values that ==
        /// calls equal always get the same hash. Example: "BC" hashes to 66+67=133 and "-BC" to
        /// -133.
        /// </summary>
        public override int GetHashCode()
        {
            // do a simpleminded add
            int result = 0;
            for (int i = 0; i < value.Length; i++)
            {
                result += value[i];
            }
            if (sign_negative)
            {
                result = -result;
            }
            return (result);
        }

        /// <summary>
        /// Computes three sample sums, the last on operands filled by Random with 8 and 7 digits. a
        /// and b are replaced, and no result is kept or checked.
        /// </summary>
        public void Testcode()
        {
            Base26 a, b, c;
            a = new Base26("abc");
            b = new Base26("bbb");
            c = a + b;
            a = new Base26("UCXVDBNG");
            b = new Base26("BZCYXUY");
            c = a + b;
            a.Random(8);
            b.Random(7);
            c = a + b;
        }

    }
    
}
