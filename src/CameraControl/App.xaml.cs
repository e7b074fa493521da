using System.Windows;

namespace CameraControl
{
	/// <summary>
	/// Application entry point
	/// </summary>
	public partial class App : Application
	{
	}
}
