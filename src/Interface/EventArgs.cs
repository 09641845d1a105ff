/*
 * Immutable result objects, and the delegate types that carry them, through which
 * PodcastConfiguration reports its FTP work: a connection test, a podcast listing and podcast
 * deletion. Each class keeps its constructor arguments in readonly fields and only exposes them
 * through getters.
 */
using System;
using System.Collections;

namespace Evdador.Podium.Config.Interface
{
	public delegate void TestConnectionResultDelegate(object sender, ConnectionEstablishedEventArgs connectionEstablished);

	public delegate void PodcastListDelegate(object sender, ListPodcastsEventArgs listPodcasts);

	public delegate void DeletePodcastEventHandler(object sender, DeletePodcastEventArgs deletePodcast);

	/// <summary>
	/// The result of a connection test.
	/// </summary>
	public class ConnectionEstablishedEventArgs : EventArgs
	{
		private readonly bool m_success;
		private readonly string m_failureMessage;

		/// <summary>
		/// TestConnection passes failure == null as success, so FailureMessage is null exactly when
		/// Success is true.
		/// </summary>
		public ConnectionEstablishedEventArgs(bool success, string failureMessage)
		{
			m_success = success;
			m_failureMessage = failureMessage;
		}

		public bool Success
		{
			get { return m_success; }
		}

		public string FailureMessage
		{
			get { return m_failureMessage; }
		}
	}

	/// <summary>
	/// The podcasts found in the podcast folder, as PodcastDetails, or why they could not be listed.
	/// </summary>
	public class ListPodcastsEventArgs : EventArgs
	{
		private readonly bool m_succeeded;
		/// <summary>
		/// This is an enumerator, not a list, so reading it moves its position.
		/// PodcastConfiguration passes null here when listing fails.
		/// </summary>
		private readonly IEnumerator m_podcastList;
		private readonly string m_failureMessage;

		public ListPodcastsEventArgs(bool succeeded, IEnumerator podcastList, string failureMessage)
		{
			m_succeeded = succeeded;
			m_podcastList = podcastList;
			m_failureMessage = failureMessage;
		}

		public bool Succeeded
		{
			get { return m_succeeded; }
		}

		public IEnumerator PodcastList
		{
			get { return m_podcastList; }
		}

		public string FailureMessage
		{
			get { return m_failureMessage; }
		}
	}

	/// <summary>
	/// One podcast removed (PodcastPath set), the end of a deletion (CycleComplete), or a failure.
	/// </summary>
	public class DeletePodcastEventArgs : EventArgs
	{
		private readonly bool m_succeeded;
		private readonly string m_podcastPath;
		private readonly bool m_cycleComplete;
		private readonly string m_message;

		/// <summary>
		/// PodcastConfiguration builds three shapes: (true, path, false, null) for each folder
		/// removed, (true, null, true, null) at the end, and (false, null, false, message) on a
		/// failure, which then replaces the CycleComplete event.
		/// </summary>
		public DeletePodcastEventArgs(bool succeeded, string podcastPath, bool cycleComplete, string message)
		{
			m_succeeded = succeeded;
			m_podcastPath = podcastPath;
			m_cycleComplete = cycleComplete;
			m_message = message;
		}

		public bool Succeeded
		{
			get { return m_succeeded; }
		}

		public string PodcastPath
		{
			get { return m_podcastPath; }
		}

		public bool CycleComplete
		{
			get { return m_cycleComplete; }
		}

		public string Message
		{
			get { return m_message; }
		}
	}
}
