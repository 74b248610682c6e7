/*
 * Singleton type that exposes a PropertyChanged event and holds no other members.
 */
using System.ComponentModel;
using WELNEVEL.SystemEx;

namespace WELNEVEL.NAVIS.Plugins.PassTrackPlugin
{
	public class Commands:Singleton<Commands>,  INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
	}
}
