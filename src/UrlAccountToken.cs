using MiraLor.MSConnect;
using System.Threading.Tasks;

namespace AutoUpdate
{
    internal class UrlAccountToken
    {
        internal static async Task<string> AddAccountToken(string url)
        {
            // Only "/?" counts as an existing query string, so a URL like "a?b=1" still gets "/?"
            // appended.
            bool isUrlWithParams = url.Contains("/?");

            string accountTokenParam = await MSConnect.Instance.GetExchangeCodeParameters();

            return isUrlWithParams ? $"{url}&{accountTokenParam}" : $"{url}/?{accountTokenParam}";
        }
    }
}
