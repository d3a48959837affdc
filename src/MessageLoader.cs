/*
 * Loads a message off the calling thread: Start saves the view, stream and store, then starts a
 * thread that builds a MimeMessageRFC822 from them and hands it to the view's ShowMessage; Stop
 * aborts that thread and waits for it.
 */
using System.IO;
using System.Threading;

using ixletor.MessageView.Storage;

namespace ixletor.MessageView
{
	/// <summary>
	/// Loads a message on a background thread and hands it to the view
	/// </summary>
	internal class MessageLoader
	{
		private System.Threading.Thread	thread;
		private System.IO.Stream		stream;
		private MessageView				view;
		private IBackingStore			store;

		public MessageLoader()
		{
		}

		public void Start(MessageView view, Stream stream, IBackingStore store)
		{
			this.view = view;
			this.stream = stream;
			this.store = store;
            // The fields are set before the thread starts, so ThreadProc sees this call's values.
            thread = new Thread(new ThreadStart(ThreadProc));
            thread.Start();
		}

		public void Stop()
		{
			if(null != thread)
			{
                thread.Abort();
                // Join blocks until the aborted thread has ended, so Stop returns only after
                // ThreadProc is finished.
                thread.Join();
			}
		}

		private void ThreadProc()
		{
            // Any exception while parsing or showing the message ends the thread without reaching
            // the caller.
            try 
            {
                view.ShowMessage(new MimeMessageRFC822(stream, store));
            } 
            catch 
            {
            }
		}
	}

}
