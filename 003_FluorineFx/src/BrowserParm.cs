/*
 * Plain holder of six public string fields, each null until assigned, with no behavior.
 */
namespace FluorineFx
{
	public class BrowserParm {
		public string Accept;
		public string UserAgent;
		public string AcceptLanguage;
		public string Referer;
		public string FlashVersion;
		public string AcceptEncoding;
	}
}
