/*
 * Holds the name, message, app id, image address and free flag of one app entry, all set by the
 * constructor and writable afterwards.
 */
using System.Windows;

namespace Project.Common
{
	public class HouseApp
	{
		public string Name { get; set; }
		public string Message { get; set; }
		public string AppId { get; set; }
		public string ImageUri { get; set; }
		public bool IsFree { get; set; }

		public HouseApp(string name, string message, string appId, string imageUri, bool isFree)
		{
			this.Name = name;
			this.Message = message;
			this.ImageUri = imageUri;
			this.AppId = appId;
			this.IsFree = isFree;
		}
	}
}
