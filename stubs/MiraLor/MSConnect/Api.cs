// Stand-in for the promotions service: reads the promotions feed (the promotions file's XML) from AppConfiguration.PromotionsUrl, a file or http URL on this machine; it holds no promotions of its own.
using MiraLor.Promotions;
using QuareFen.Logging;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.MSConnect
{
    public class Api
    {
        private const string TAG = "MSConnect.Api";

        public async Task<List<Promotion>> GetPromotionsAsync(CancellationToken token)
        {
            string url = AppConfiguration.PromotionsUrl;
            Log.WriteRelease(TAG, "Promotions requested from {0}", url);

            using (var webClient = new WebClient { Encoding = Encoding.UTF8 })
            using (token.Register(webClient.CancelAsync))
            {
                string xml = await webClient.DownloadStringTaskAsync(url);
                return PromotionsXmlSerializer.Deserialize(xml);
            }
        }
    }
}
