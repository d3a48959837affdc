/*
 * Enumerations for the view's public options: how a loaded message is cached, which context menu
 * appears, whether HTML or plain text is shown, and how a background image tiles.
 */
namespace ixletor.MessageView
{
	#region Using Directives
	using System;
	using System.Runtime.InteropServices;
	#endregion

	[Serializable()]
	[ComVisible(false)]
	public enum CacheMode:int
	{
		Memory=0,
		TempFile=1,
		Hybrid=2,
		None=4
	}

	[Serializable()]
	[ComVisible(false)]
	public enum ContextMenuMode:int
	{
		Standard=0,
		MessageView=1,
		None=2
	}

	[Serializable()]
	[ComVisible(false)]
	public enum DisplayMode:int
	{
		Text=0,
		Html=1
	}

	[Serializable()]
	[ComVisible(false)]
	public enum RepeatMode:int
	{
		Repeat=0,
		NoRepeat=1,
		RepeatX=2,
		RepeatY=3
	}
}
