/*
 * Tree of serializable interface text and data: achievements, sharing, options, per-game info,
 * results, home, profile, challenges, costume colours and leaderboards. Each screen's texts sit in
 * their own nested class so that one object holds everything. An initialized field supplies its
 * text until something overwrites it. The Color used below is the nested integer class, not
 * Unity's.
 */
using System;

[Serializable]
public class LocalizationModel : DataBase {
	public string achievementsUnlocked = "UNLOCKED";


	/// <summary>
	/// One entry per achievement, holding its texts and two platform ids.
	/// </summary>
	public Achievement[] ach;
	public Social social;
	public Options options;
	public Game game;
	public Results results;
	public Home home;
	public Profile profile;
	public Challenges challenges;
	public CostumeColor[] costume;
	public Leaderboards leaderboards;


	[Serializable]
	public class Achievement {
		public string title;
		public string description;
		public string trivia;
		public string gcID;
		public string gpgsID;
	}

	/// <summary>
	/// Texts for a pause screen, where Compete holds the quit confirmation and Train the retry
	/// label.
	/// </summary>
	[Serializable]
	public class Pause {
		public string title;
		public string quitbutton;
		public Compete compete;
		public Train train;

		[Serializable]
		public class Compete {
			public Quit quit;

			[Serializable]
			public class Quit {
				public string yes;
				public string no;
				public string title;
				public string subtitle;
			}
		}
		[Serializable]
		public class Train {
			public string retry;
		}
	}

	/// <summary>
	/// Heading and body pair that every share type in Social reuses.
	/// </summary>
	[Serializable]
	public class ShareText {
		public string head;
		public string body;
	}

	/// <summary>
	/// Sharing texts and links, with one ShareText for each thing a player can share.
	/// </summary>
	[Serializable]
	public class Social {
		public string title;
		public string subtitle;
		public string appLink = "http://www.performance.example/en/pt";
		public string shareLink;
		public ShareText score;
		public ShareText avatar;
		public ShareText profile;
		public ShareText rank;
		public ShareText achievements;
	}

	/// <summary>
	/// Texts for the about and settings screens, store identifiers and outbound page addresses.
	/// </summary>
	[Serializable]
	public class Options {
		public string bundleID;
		public string appID;
		public string title = @"THE BEST AREN'T BORN. THEY'RE BUILT";
		public string description = @"World-class performances aren’t one-time events. They’re part of a larger legacy of self-improvement. That’s why at Belvabex, we’re dedicated to the study of elite performance. See what we’ve learned about what it takes to compete on the world stage at the Belvabex Performance Institute.";
		public string visit = "VISIT";
		public string url = "http://www.performance.example";
		public string privacyUrl = "http://www.tires.example/about/privacy";
		public string tosUrl = "http://www.tires.example/about/terms-of-use";
		
		public string music = "MUSIC";
		public string sfx = "SOUND FX";
		public string shadows = "SHADOWS";
		public string rateAppstore = "RATE US ON THE APP STORE";
		public string ratePlaystore = "RATE US ON THE PLAY STORE";
		public string facebookUnlink = "UNLINK FACEBOOK ACCOUNT";
		public string facebookLink = "FACEBOOK LOG IN";
		public string twitterUnlink = "UNLINK TWITTER ACCOUNT";
		public string reset = "RESET PROGRESS";
		public string privacy = "PRIVACY";
		public string tos = "TOS";
	}

	/// <summary>
	/// Title, tutorial and tip texts for one game.
	/// </summary>
	[Serializable]
	public class GameInfo {
		public string title;
		public string tutorial;
		public string tip;
	}

	/// <summary>
	/// Holds 28 GameInfo entries, the same count as the game slots DataModel creates.
	/// </summary>
	[Serializable]
	public class Game {
		public GameInfo beachvolley;
		public GameInfo sailing;
		public GameInfo soccer;
		public GameInfo showjumping;
		public GameInfo rowing;
		public GameInfo cycling;
		public GameInfo gymnastics;
		public GameInfo hurdling;
		public GameInfo weightlifting;
		public GameInfo swimming;
		public GameInfo boxing;
		public GameInfo javelin;
		public GameInfo sprint100m;
		public GameInfo polevault;
		public GameInfo highjump;
		public GameInfo tennis;
		public GameInfo triplejump;
		public GameInfo judo;
		public GameInfo trampoline;
		public GameInfo waterpolo;
		public GameInfo hammerthrow;
		public GameInfo badminton;
		public GameInfo golf;
		public GameInfo fencing;
		public GameInfo basketball;
		public GameInfo archery;
		public GameInfo canoeing;
		public GameInfo diving;
	}

	/// <summary>
	/// Results screen texts. Its Train class is separate from Pause.Train and adds a quit label.
	/// </summary>
	[Serializable]
	public class Results {
		public string tip;
		public Train train;

		[Serializable]
		public class Train {
			public string quit;
			public string retry;
		}
	}

	[Serializable]
	public class Home {
		public string train;
		public string compete;
		/// <summary>
		/// The escaped quotes show the mode name in double quotes on screen.
		/// </summary>
		public string gameLocked = "Unlock by playing \"Compete Mode\"";
		public string builtPerform = "ARE YOU BUILT TO PERFORM?";
	}

	[Serializable]
	public class Profile {
		public string invite = "INVITE FRIENDS";
		public string achievements = "ACHIEVEMENTS";
		public string medals = "MEDALS";
		public string level = "LEVEL";
		public string connect = "FACEBOOK CONNECT";
	}

	/// <summary>
	/// Headings and empty-list messages for the received, sent and past challenge lists.
	/// </summary>
	[Serializable]
	public class Challenges {
		public string received = "CHALLENGES RECEIVED";
		public string sent = "CHALLENGES SENT";
		public string past = "CHALLENGES PAST";
		/// <summary>
		/// The \n splits this message onto two lines.
		/// </summary>
		public string sentEmpty = "Your pending sent challenges will appear here.\nYou can start a new challenge at the end of a Compete game.";
		public string pastEmpty = "Your past challenges will appear here.";
		public string receivedEmpty = "Your received challenges will appear here.";
	}

	/// <summary>
	/// Colour sets for one costume, where each ColorSet gives details, hair and two cloth colours.
	/// </summary>
	[Serializable]
	public class CostumeColor {
		public ColorSet[] Set;
	}

	[Serializable]
	public class ColorSet {
		public Color Details;
		public Color Hair;
		public Color Cloth1;
		public Color Cloth2;
	}

	/// <summary>
	/// Integer channels with no alpha, and this code sets no range for them.
	/// </summary>
	[Serializable]
	public class Color {
		public int r;
		public int g;
		public int b;
	}

	/// <summary>
	/// Leaderboard ids for two services, plus labels and empty-list messages for the world and
	/// Facebook tabs.
	/// </summary>
	[Serializable]
	public class Leaderboards {
		public string gcID = "compete_leaderboard";
		public string gpgsID = "YOUR_GPGS_LEADERBOARD_ID";
		public string world = "WORLD";
		public string facebook = "FACEBOOK";
		public string worldEmpty = "No entries";
		public string facebookEmpty = "No entries";
	}
}
