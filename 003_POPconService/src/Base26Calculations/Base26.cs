/*
 * Arbitrary-length signed integers stored as base-26 digit strings, A for zero through Z for 25,
 * with the sign kept in a separate flag rather than in the string. Every constructor and
 * arithmetic result passes through Normalize, which uppercases, maps stray characters to digits
 * and strips leading A's, so the comparison operators can rank magnitudes by length and then by
 * letter. Addition and subtraction first reduce negative or mixed signs to an operation on two
 * non-negative magnitudes, calling each other and flipping signs with changesign. They then run a
 * digit-by-digit carry or borrow loop starting from the rightmost letter.
 */
using System;
using System.Linq;

namespace Base26Calculations
{
    public class Base26
    {
        /// <summary>
        /// Magnitude digits, most significant first; after Normalize there is no leading A unless
        /// the whole value is exactly "A".
        /// </summary>
        string value;
        /// <summary>
        /// The == operator checks this flag as well as the digits, so digits "A" with this flag set
        /// compare unequal to plain "A".
        /// </summary>
        bool sign_negative;

        /// <summary>
        /// Starts at zero, stored as "A" with a positive sign.
        /// </summary>
        public Base26()
        {
            value = "A";
            sign_negative = false;
            Normalize();
        }

        /// <summary>
        /// A leading '-' is taken as the sign only when more characters follow, so "-B" becomes
        /// negative B while a lone "-" stays in the digit string; a null argument is stored as the
        /// digit string NULL.
        /// </summary>
        public Base26(string newval)
        {
            if (newval == null) {
                // If newval is null, the value is ILLEGAL!
                value = "NULL";
                sign_negative = false;
            } else if (newval.Length > 1 && newval.Substring(0, 1) == "-") {
                value = newval.Substring(1);
                sign_negative = true;
            } else {
                value = newval;
                sign_negative = false;
            }
            Normalize();
        }

        public static Base26 operator +(Base26 first, Base26 second)
        {
            // We want a sum. We do NOT NEED to have a sum, or even a good one :),
            // so we can do a lot of evil hacking (A.K.A. fairly easy implementation)

            if (first.sign_negative && second.sign_negative)
            {
                // Operands are copied through ToString and the string constructor so that
                // changesign does not flip the caller's objects. Example: (-B) + (-C) becomes -(B
                // + C) = -D.
                Base26 temp1 = new Base26(first.ToString());
                temp1.changesign();

                Base26 temp2 = new Base26(second.ToString());
                temp2.changesign();

                Base26 result = temp1 + temp2;
                result.changesign();

                return result;
            }
            else if (first.sign_negative && !second.sign_negative)
            {
                // -a + b is computed as b - a; the copy keeps first's own sign untouched.
                Base26 temp1 = new Base26(first.ToString());
                temp1.changesign();

                return (second - temp1);
            }
            else if (!first.sign_negative && second.sign_negative)
            {
                // first is passed as is because subtraction only reads its operands; a + (-b)
                // becomes a - b.
                Base26 temp1 = first;

                Base26 temp2 = new Base26(second.ToString());
                temp2.changesign();

                return (temp1 - temp2);
            }
            else
            { 
                // Normal addition.

                string result = "";

                int carry = 0;

                int longestlen = first.value.Length;
                if (second.value.Length > longestlen)
                    longestlen = second.value.Length;

                // pos counts from the least significant digit; the shorter number contributes 0
                // (A) at positions it lacks.
                for (int pos = 0; pos < longestlen; pos++)
                {
                    int value1 = 0;
                    if (pos < first.value.Length)
                        value1 = ((int)first.value[first.value.Length - 1 - pos]) - 65;

                    int value2 = 0;
                    if (pos < second.value.Length)
                        value2 = ((int)second.value[second.value.Length - 1 - pos]) - 65;

                    int sum = value1 + value2 + carry;
                    carry = 0;

                    // A digit sum is at most 25 + 25 + 1 = 51, so one subtraction of 26 with a
                    // carry of 1 suffices. Example: Z + B gives 25 + 1 = 26, written as A with
                    // carry 1.
                    if (sum > 25)
                    {
                        carry = 1;
                        sum -= 26;
                    }

                    result = new String((char)(65 + sum), 1) + result;
                } // end of addition

                // A carry left after the top digit becomes a new leading B, so Z + B yields BA,
                // which is 26.
                if (carry > 0)
                    result = new String((char)(65 + carry), 1) + result;


                Base26 r = new Base26(result);
                r.Normalize();

                return r;
            }
        }
        public static Base26 operator -(Base26 first, Base26 second)
        {
            // I wanna dipperence! :)

            if (first.sign_negative && second.sign_negative)
            {
                // (-a) - (-b) is computed as -(a - b) on sign-flipped copies.
                Base26 temp1 = new Base26(first.ToString());
                temp1.changesign();

                Base26 temp2 = new Base26(second.ToString());
                temp2.changesign();

                Base26 result = temp1 - temp2;
                result.changesign();

                return result;
            }
            else if (first.sign_negative && !second.sign_negative)
            {
                // (-a) - b is computed as -(a + b).
                Base26 temp1 = new Base26(first.ToString());
                temp1.changesign();

                Base26 temp2 = second;

                Base26 result = temp1 + temp2;
                result.changesign();

                return result;
            }
            else if (!first.sign_negative && second.sign_negative)
            {
                // a - (-b) is computed as a + b.
                Base26 temp1 = first;

                Base26 temp2 = new Base26(second.ToString());
                temp2.changesign();

                Base26 result = temp1 + temp2;

                return result;
            }
            else
            {
                // Normal subtraction.

                Base26 value1 = first;
                Base26 value2 = second;

                // The borrow loop needs first >= second, so a smaller minuend is handled as
                // -(second - first). Example: C - F returns -(F - C) = -D.
                if (value2 > value1)
                {
                    Base26 result = value2 - value1;
                    result.changesign();

                    return result;
                }
                else
                {
                    string result = "";

                    int carry = 0;

                    int longestlen = first.value.Length;
                    if (second.value.Length > longestlen)
                        longestlen = second.value.Length;

                    for (int pos = 0; pos < longestlen; pos++)
                    {
                        int valueA = 0;
                        if (pos < first.value.Length)
                            valueA = ((int)first.value[first.value.Length - 1 - pos]) - 65;

                        int valueB = 0;
                        if (pos < second.value.Length)
                            valueB = ((int)second.value[second.value.Length - 1 - pos]) - 65;

                        // Digit difference, less the borrow taken by the previous position.
                        int sum = valueA - valueB - carry;
                        carry = 0;

                        // A negative digit borrows 26 from the next position. Example: BA - B
                        // gives 0 - 1 = -1 at position 0, so Z with borrow 1, then 1 - 0 - 1 = 0,
                        // so A; AZ normalizes to Z, which is 25.
                        if (sum < 0)
                        {
                            carry = 1;
                            sum += 26;
                        }

                        result = new String((char)(65 + sum), 1) + result;
                    } // end of subtract

                    if (carry > 0)
                        result = new String((char)(65 + carry), 1) + result;


                    Base26 r = new Base26(result);
                    r.Normalize();

                    return r;
                }
            }
        }


        /// <summary>
        /// Letters are uppercased and kept, the characters 0 to 9 become A to J, a '-' survives
        /// only in the first position, and any other character becomes A. Leading A's are then
        /// dropped while keeping at least one digit. Example: " 1c " uppercases and trims to "1C"
        /// and maps to "BC".
        /// </summary>
        public void Normalize()
        {
            value = value.ToUpper();
            value = value.Trim();

            string newvalue = "";
            for (int pos = 0; pos < value.Length; pos++)
            {
                if (value[pos] == '-' && pos == 0)
                    newvalue += value[pos].ToString();
                else if (value[pos] >= 'A' && value[pos] <= 'Z')
                    newvalue += value[pos].ToString();
                else if (value[pos] >= '0' && value[pos] <= '9')
                   newvalue += ((char)((int)value[pos] - ((int)'0') + ((int)'A'))).ToString();
                else
                    newvalue += "A";
            }
            value = newvalue;


            // Remove all leading A's
            while (value.Length > 1 && value.Substring(0,1) == "A")
                value = value.Substring(1);

            // An empty input ends as "A", so zero always has exactly one digit.
            if (value == "")
                value = "A";
        }

        public static bool operator <(Base26 first, Base26 second)
        {
            // Defined through > with the operands swapped, so both orderings share one
            // implementation.
            return (second > first);
        }

        public static bool operator >(Base26 first, Base26 second)
        {
            // Differing signs decide the result on their own: the non-negative operand is the
            // greater.
            if ((!first.sign_negative && second.sign_negative) ||
                ( first.sign_negative && !second.sign_negative))
            {
                // Obvious answers
                return (!first.sign_negative && second.sign_negative);
            }

            // With both values negative, the smaller magnitude is the greater value.
            if (first.sign_negative && second.sign_negative)
                return new Base26(second.value) > new Base26(first.value);

            // Comparison goes by length first, which relies on leading A's having been stripped.
            if (first.value.Length > second.value.Length)
                return (true);
            else if (first.value.Length < second.value.Length)
                return (false);

            // Equal lengths are compared letter by letter from the most significant digit; letter
            // order equals digit order because A to Z have consecutive codes.
            for (int i = 0; i < first.value.Length; i++)
            {
                if (first.value[i] > second.value[i])
                    return (true);
                else if (first.value[i] < second.value[i])
                    return (false);
            }

            return (false);   // They're equal.
        }

        public void changesign()
        {
            sign_negative = !sign_negative;
        }

        public bool is_negative()
        {
            return sign_negative;
        }

        /// <summary>
        /// Shared by all instances and created on first use by Random.
        /// </summary>
        static System.Random autoRand;

        /// <summary>
        /// Replaces the value with nr_of_digits random letters and clears the sign; leading A's are
        /// stripped afterwards, so the result can have fewer digits than requested.
        /// </summary>
        public void Random(int nr_of_digits)
        {
            if (autoRand == null)
                autoRand = new Random ();

            sign_negative = false;

            value = "";
            // NextDouble lies in [0, 1), so 65 + NextDouble * 26 lies in [65, 91), and the cast to
            // char truncates it to a letter from A to Z.
            for (int i = 0; i < nr_of_digits; i++)
                value += new string ((char)(65 + (autoRand.NextDouble() * 26)), 1);

            Normalize();
        }

        /// <summary>
        /// Produces the same text as ToString: the digits, with a leading '-' for negative values.
        /// </summary>
        public static explicit operator String(Base26 from)
        {
            if (!from.sign_negative)
                return (from.value);
            else
                return (new string ('-', 1) + from.value);
        }

        /// <summary>
        /// The output round-trips through the string constructor, which is how the operators make
        /// sign-flippable copies.
        /// </summary>
        public override string ToString()
        { 
            if (!sign_negative)
                return (value);
            else
                return (new string('-', 1) + value);
        }

        /// <summary>
        /// Compares digits and sign field by field; both operands are dereferenced, so neither may
        /// be null.
        /// </summary>
        public static bool operator ==(Base26 first, Base26 second)
        {
            return first.value == second.value &&
                   first.sign_negative == second.sign_negative;
        }

        public static bool operator !=(Base26 first, Base26 second)
        {
            return !(first == second);
        }

        public  override bool Equals (object other)
        {
            return other is Base26 && this == (other as Base26);
        }

        /// <summary>
        /// Sums the character codes and negates the sum for negative values, so values equal under
        /// == hash alike. Example: BA gives 66 + 65 = 131.
        /// </summary>
        public override int GetHashCode()
        {
            int sum = 0;
            for (int i = 0; i < value.Length; i++)
                sum += (int)(value[i]);

            if (sign_negative)
                sum = -sum;

            return sum;
        }

        /// <summary>
        /// Exercises + on fixed and random operands; each sum overwrites the previous one and no
        /// result is checked.
        /// </summary>
        public void Testcode()
        {
            Base26 A = new Base26 ("abc");
            Base26 B = new Base26 ("bbb");

            Base26 sum = A + B;

            A = new Base26 ("UCXVDBNG");
            B = new Base26 ("BZCYXUY");

            sum = A + B;

            A.Random(8);
            B.Random(7);

            sum = A + B;
        }
    }
}
