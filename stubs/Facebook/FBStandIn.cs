// Stand-in only (no counterpart in the Facebook SDK): what the Facebook stand-in was asked during the run,
// for the player and tests, Reset to start over from the graph file, and a switch that cancels the dialogs.
using System.Collections.Generic;

namespace Facebook
{
	public static class FBStandIn
	{
		// Reloads the graph file (FB.GraphFile), logs out, forgets the requests, scores and posts made, and lets dialogs go through.
		public static void Reset()
		{
			FBGraph.Reset();
			CancelDialogs = false;
		}

		// While set, FB.AppRequest answers {"cancelled":true}, as a dialog the user closes does.
		public static bool CancelDialogs;

		// Requests made with FB.AppRequest in this run, one per recipient.
		public static List<Request> Requests
		{
			get { return FBGraph.Copy(FBGraph.RequestsMade); }
		}

		// Scores posted with POST /{id}/scores in this run, by user id (the last one posted).
		public static Dictionary<string, long> Scores
		{
			get { return FBGraph.Copy(FBGraph.ScoresPosted); }
		}

		// Posts made with FB.Feed in this run.
		public static List<FeedPost> FeedPosts
		{
			get { return FBGraph.Copy(FBGraph.FeedPostsMade); }
		}

		public class Request
		{
			public string Id;
			public string From;
			public string To;
			public string Data;
			public string Message;
			public string CreatedTime;
		}

		public class FeedPost
		{
			public string Id;
			public string To;
			public string LinkName;
			public string LinkCaption;
			public string LinkDescription;
		}
	}
}
