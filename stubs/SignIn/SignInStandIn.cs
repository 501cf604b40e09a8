// Stand-in for the sign-in services of WeChat and of the channel SDK (no such service can be
// reached here). The phone's user signs in and gets a WeChat code or a channel token signed
// with the app's key; the account service stand-in checks them with the same key.
using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace SignIn
{
    public static class SignInStandIn
    {
        const string AppKey = "stand-in app key";

        static string Sign(string text)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(AppKey)))
            {
                return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLower();
            }
        }

        /// WeChat's answer to a sign-in on this phone: the user's openid and its signature.
        public static string WeChatCode(string user)
        {
            string openid = "wx" + Sign("openid:" + user).Substring(0, 16);
            return openid + "." + Sign(openid);
        }

        /// The openid a WeChat code stands for, or null when the code is not WeChat's.
        public static string OpenIdOf(string code)
        {
            string[] parts = (code ?? "").Split('.');
            return parts.Length == 2 && Sign(parts[0]) == parts[1] ? parts[0] : null;
        }

        /// The channel SDK's answer to a sign-in on this phone: {"Token", "UserID"}.
        public static string ChannelLogin(string user)
        {
            int userId = BitConverter.ToInt32(Convert.FromHexString(Sign("channel user:" + user)), 0) & int.MaxValue;
            return JsonConvert.SerializeObject(new { Token = Sign("channel:" + userId), UserID = userId });
        }

        public static bool IsChannelToken(int userId, string token)
        {
            return token == Sign("channel:" + userId);
        }
    }
}
