/*
 * Maps FX soft element types to two-character ASCII codes packed into integers, first character in
 * the high byte.
 */
namespace NorteFen.Model
{
    // 基于字符的ASCII码值，有助于获取地址
    internal enum FXSoftElementEnum
    {
        /// <summary>
        /// Single letters use a space (32) as the low byte: 68*256+32 = 17440.
        /// </summary>
        D = 68 * 256 + 32,
        R = 82 * 256 + 32,
        TN = 84 * 256 + 78,
        TS = 84 * 256 + 83,
        CN = 67 * 256 + 78,
        CS = 67 * 256 + 83,
        X = 88 * 256 + 32,
        Y = 89 * 256 + 32,
        M = 77 * 256 + 32,
        S = 83 * 256 + 32
    }
}
