/*
 * Contract for a Twitter backend: log in and out, read the session, request an email, compose a
 * card.
 */
using Fabric.Twitter;

namespace Fabric.Internal.Twitter {
	internal interface ITwitter
	{
		void LogIn ();
		void LogOut();
		TwitterSession Session();
		void RequestEmail(TwitterSession session);	
		void Compose(TwitterSession session, Card card);
	}

}
