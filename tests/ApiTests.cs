// The game's network layer (ApiAccess.ApiModule) as the jobs use it: errors and the retry.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Each test starts the game at Title, sometimes swapping one server handler for one that fails
	/// or stalls, and waits until the error popup's ErrorCode object exists. It then reads the
	/// popup through "look", taps one of its buttons, and checks which requests follow and how
	/// often the handler ran.
	/// </summary>
	public class ApiTests
	{
		/// <summary>
		/// Path prefix of the error popup's objects, used both with GameObject.Find and to match
		/// lines of the "look" output.
		/// </summary>
		const string Pop = "UI/ApiErrorPopUp(Clone)/";

		[Fact]
		public void AServerErrorShowsItsMessageAndRetrySendsTheRequestAgain()
		{
			int calls = 0;
			Game.Start("Title", s =>
			{
				var answer = s.Handlers["userdata_registuser"];
				// Only the first registration call throws a 500; from the second on it falls
				// through to the saved handler, so the retry succeeds and calls ends at 2.
				s.Handlers["userdata_registuser"] = r => ++calls == 1 ? throw new GameServer.ApiError(500) : answer(r);
			});
			Assert.True(Game.Until(() => GameObject.Find(Pop + "ErrorCode") != null));
			var screen = Game.Run("look");
			Assert.Contains("text " + Pop + "ErrorCode: Error Code : 500", screen);
			Assert.Contains("text " + Pop + "Message: " + ApiAccess.ApiConfig.ErrorMessage.GetMessage(ApiAccess.ApiConfig.ResponseCode.SEVER_ERROR), screen);
			// userdata_userdata has not been sent while the failed registration's popup is up.
			Assert.Empty(Game.Sent("userdata_userdata"));
			Game.Run("tap " + Pop + "ButtonContainer/ButtonRetry");
			// An apologydistribution request shows the flow went past the retried request.
			Assert.True(Game.Until(() => Game.Sent("userdata_apologydistribution").Length > 0));
			Assert.Equal(2, calls);
			Assert.False(GameObject.Find(Pop + "ErrorCode") != null);
		}

		[Fact]
		public void NoReplyInTenSecondsShowsTheTimeoutAndRetrySendsTheRequestAgain()
		{
			int calls = 0;
			var answerLate = new System.Threading.ManualResetEventSlim();
			Game.Start("Title", s =>
			{
				var answer = s.Handlers["userdata_userdata"];
				// The first call waits on answerLate, so its reply cannot come back until the test
				// sets it; the second call answers at once.
				s.Handlers["userdata_userdata"] = r => { if (++calls == 1) { Host.ReplyHeld(); answerLate.Wait(); } return answer(r); };
			});
			Assert.True(Game.Until(() => calls == 1));
			float asked = Time.unscaledTime;
			Assert.True(Game.Until(() => GameObject.Find(Pop + "ErrorCode") != null));
			// The popup must appear 10 seconds after the request, measured in unscaled time; 9.9
			// to 10.5 allows for frame steps.
			Assert.InRange(Time.unscaledTime - asked, 9.9f, 10.5f);   // frame time
			var screen = Game.Run("look");
			Assert.Contains("text " + Pop + "ErrorCode: Error Code : 998", screen);
			Assert.Contains("text " + Pop + "Message: タイムアウトエラー", screen);
			// Set before the retry so the first, stalled handler call can return; the retry is the
			// second call.
			answerLate.Set();
			Game.Run("tap " + Pop + "ButtonContainer/ButtonRetry");
			Assert.True(Game.Until(() => Game.Sent("userdata_apologydistribution").Length > 0));
			Assert.Equal(2, calls);
		}

		[Fact]
		public void APortThatAcceptsAndNeverRepliesShowsTheTimeoutAfterTenSecondsAndRetrySendsTheRequestAgain()
		{
			// Port 0 takes a free port; the listener accepts connections and never writes a reply.
			var silent = new TcpListener(IPAddress.Loopback, 0);
			silent.Start();
			var asked = new ConcurrentQueue<string>();
			// Each request's first line; the retry's reply is held as a test's server does (Host.ReplyHeld), the first is not.
			Task.Run(() => { while (true) { asked.Enqueue(new StreamReader(silent.AcceptTcpClient().GetStream()).ReadLine()); if (asked.Count == 2) Host.ReplyHeld(); } });
			Game.Start("Title");
			// The address is the listener's endpoint with the /game2/api/ path; the wait for
			// asked.Count == 1 checks that a request reaches it.
			Environment.SetEnvironmentVariable("OYAJI_API_DOMAIN", "http://" + silent.LocalEndpoint + "/game2/api/");
			Assert.True(Game.Until(() => asked.Count == 1));
			float sent = Time.unscaledTime;
			Assert.True(Game.Until(() => GameObject.Find(Pop + "ErrorCode") != null));
			Assert.InRange(Time.unscaledTime - sent, 9.9f, 10.5f);   // frame time
			Assert.Contains("text " + Pop + "ErrorCode: Error Code : 998", Game.Run("look"));
			Game.Run("tap " + Pop + "ButtonContainer/ButtonRetry");
			Assert.True(Game.Until(() => asked.Count == 2));
			// The retry sends the same request line as the first attempt.
			Assert.Single(asked.Distinct());
			silent.Stop();
		}

		[Fact]
		public void AnAppVersionErrorOffersOnlyTheWayBackToTitle()
		{
			// Every userdata_userdata call throws 426, so a retry could never succeed.
			Game.Start("Title", s => s.Handlers["userdata_userdata"] = r => throw new GameServer.ApiError(426));
			Assert.True(Game.Until(() => GameObject.Find(Pop + "ErrorCode") != null));
			var screen = Game.Run("look");
			Assert.Contains("text " + Pop + "ErrorCode: Error Code : 426", screen);
			Assert.DoesNotContain(Pop + "ButtonContainer/ButtonRetry", screen);
			Game.Run("tap " + Pop + "ButtonContainer/ButtonLoadTitle");
			// A second account_start request and the active Title scene show the game went back to
			// the start.
			Assert.True(Game.Until(() => Game.Sent("account_start").Length == 2));
			Assert.Equal("Title", Host.ActiveScene);
		}
	}
}
