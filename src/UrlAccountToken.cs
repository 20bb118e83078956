using MiraLor.MSConnect;
using System.Threading.Tasks;

namespace AutoUpdate
{
    internal class UrlAccountToken
    {
        internal static async Task<string> AddAccountToken(string url)
        {
            // Any "?" means the URL already has a query string, so the token is appended with "&".
            bool isUrlWithParams = url.Contains("?");

            string accountTokenParam = await MSConnect.Instance.GetExchangeCodeParameters();

            return isUrlWithParams ? $"{url}&{accountTokenParam}" : $"{url}/?{accountTokenParam}";
        }
    }
}
