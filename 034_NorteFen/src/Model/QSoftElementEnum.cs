/*
 * Gives each Q series soft element type a numeric code below 256.
 */
namespace NorteFen.Model
{
    /// <summary>
    /// Q系列软元件代码枚举
    /// </summary>
    internal enum QSoftElementEnum
    {
        X = 156,
        Y = 157,
        M = 144,
        L = 146,
        S = 152,
        B = 160,
        F = 147,
        D = 168,
        W = 180,
        R = 175,
        ZR = 176,
        /// <summary>
        /// TC, TS and TN take codes 192 to 194 in that order, and CC, CS and CN take 195 to 197.
        /// </summary>
        TS = 193,
        TC = 192,
        TN = 194,
        CS = 196,
        CC = 195,
        CN = 197
    }
}
