/*
 * Rounds a double to a given number of decimal places using one of ten modes. Both FormatResult
 * overloads take the same steps. They scale by 10 to the power of precision, shift the scaled
 * value toward its own sign by a mode-dependent amount, truncate toward zero with a long cast, and
 * scale back. One overload writes through a ref argument; the other returns the value.
 */
namespace LgcPUB
{
    public class Calculate
    {

        #region "格式化数据"
        /// <summary>
        /// 向上、下取有效数值
        /// </summary>
        /// <param name="result">结果值</param>
        /// <param name="precision">精度</param>
        /// <param name="roundMethod">取效方法 0到9：0则直接舍去多余的位数，1则有多余位数即进一位，2到9依次加0.8到0.1后取整</param>
        public static void FormatResult(ref double result, int precision, int roundMethod)
        {
            // Zero is left as it is whatever the mode.
            if (result != 0)
            {
                double divisor = 1;
                int flag = 1;

                // flag carries the sign, so every offset below pushes away from zero and negative
                // values round as a mirror of positive ones.
                if (result < 0)
                    flag = -1;

                // divisor becomes 10^precision; precision 2 gives 100. A precision of 0 or less
                // leaves it at 1, which rounds to a whole number.
                for (int i = 0; i < precision; i++)
                    divisor *= 10;

                double product = 0;
                switch (roundMethod)
                {
                    // Mode 0 truncates toward zero. At precision 1, 1.25 scales to 12.5, casts to
                    // 12 and gives 1.2; -1.25 gives -1.2.
                    case 0:
                        product = (long)(result * divisor);
                        result = product / divisor;
                        break;
                    // Mode 1 rounds away from zero whenever anything is dropped. At precision 0,
                    // 1.5 gives 2, while 2.0 has j == 0 and stays 2.
                    case 1:
                        product = result * divisor;

                        // j is the fraction left after truncating. A negative value has j < 0,
                        // so any nonzero j carries one digit away from zero, as flag gives the
                        // sign.
                        double j = product - (long)product;

                        if (j == 0)
                        {
                            result = (long)(product) / divisor;
                        }
                        else
                        {
                            result = (long)(product+flag) / divisor;
                        }
                        break;
                    // Modes 2 to 9 add 0.8 down to 0.1 before truncating, so mode n rounds away
                    // from zero once the dropped fraction reaches n/10. Mode 5 is ordinary half-up
                    // rounding. At precision 1, 1.25 (scaled 12.5) gives 1.3 under mode 2 (13.3
                    // cast to 13) and 1.2 under mode 9 (12.6 cast to 12).
                    case 2:
                        product = result * divisor;
                        result = (long)(product+0.8*flag) / divisor;
                        break;
                    case 3:
                        product = result * divisor;
                        result = (long)(product+0.7*flag) / divisor;
                        break;
                    case 4:
                        product = result * divisor;
                        result = (long)(product + 0.6 * flag) / divisor;
                        break;
                    case 5:
                        product = result * divisor;
                        result = (long)(product + 0.5 * flag) / divisor;
                        break;
                    case 6:
                        product = result * divisor;
                        result = (long)(product + 0.4 * flag) / divisor;
                        break;
                    case 7:
                        product = result * divisor;
                        result = (long)(product +0.3*flag) / divisor;
                        break;
                    case 8:
                        product = result * divisor;
                        result = (long)(product + 0.2 * flag) / divisor;
                        break;
                    case 9:
                        product = result * divisor;
                        result = (long)(product + 0.1*flag) / divisor;
                        break;
                    // A mode outside 0 to 9 leaves result as given.
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// 向上、下取有效数值
        /// </summary>
        /// <param name="result">结果值</param>
        /// <param name="precision">精度</param>
        /// <param name="roundMethod">取效方法 0到9：0则直接舍去多余的位数，1则有多余位数即进一位，2到9依次加0.8到0.1后取整</param>
        public static double FormatResult(double result, int precision, int roundMethod)
        {
            // Same steps as the ref overload above, but this one returns the rounded value instead
            // of writing to the caller's variable.
            if (result != 0)
            {
                double divisor = 1;
                int flag = 1;

                if (result < 0)
                    flag = -1;

                for (int i = 0; i < precision; i++)
                    divisor *= 10;

                double product = 0;
                switch (roundMethod)
                {
                    case 0:
                        product = (long)(result * divisor);
                        result = product / divisor;
                        break;
                    case 1:
                        product = result * divisor;

                        double j = product - (long)product;

                        if (j == 0)
                        {
                            result = (long)(product) / divisor;
                        }
                        else
                        {
                            result = (long)(product + flag) / divisor;
                        }
                        break;
                    case 2:
                        product = result * divisor;
                        result = (long)(product + 0.8 * flag) / divisor;
                        break;
                    case 3:
                        product = result * divisor;
                        result = (long)(product + 0.7 * flag) / divisor;
                        break;
                    case 4:
                        product = result * divisor;
                        result = (long)(product + 0.6 * flag) / divisor;
                        break;
                    case 5:
                        product = result * divisor;
                        result = (long)(product + 0.5 * flag) / divisor;
                        break;
                    case 6:
                        product = result * divisor;
                        result = (long)(product + 0.4 * flag) / divisor;
                        break;
                    case 7:
                        product = result * divisor;
                        result = (long)(product + 0.3 * flag) / divisor;
                        break;
                    case 8:
                        product = result * divisor;
                        result = (long)(product + 0.2 * flag) / divisor;
                        break;
                    case 9:
                        product = result * divisor;
                        result = (long)(product + 0.1 * flag) / divisor;
                        break;
                    default:
                        break;
                }
            }
            return result;
        }
        #endregion
    }
}
