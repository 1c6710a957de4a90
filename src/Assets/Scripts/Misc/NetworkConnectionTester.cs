using UnityEngine;
using UnityEngine.SceneManagement;

namespace tactical.misc
{
	/// <summary>
	/// Three-stage watchdog: connected, then a lost-connection grace period, then disconnected.
	/// Scene changes happen only when entering disconnected or when leaving it.
	/// </summary>
	public class NetworkConnectionTester : MonoBehaviour
	{
		private enum NetworkTestState
		{
			STATE_CREATED = 0,
			STATE_CONNECTED,
			STATE_LOST_CONNECTION,
			STATE_DISCONNECTED
		}

		// Static Variables
		static NetworkConnectionTester instance = null;

		[Header ("Debug settings")]
		[SerializeField]
		bool simulateOffline;
		[SerializeField]
		bool stayInScene;

		// Public variables
		[SerializeField]
		float timeBetweenEvaluations = 1.0f;
		[SerializeField]
		float maxAllowedDownTime = 5.0f;

		// Private variables
		NetworkTestState currentState;
		float timeLeftToNextEvaluation;
		float timeLeftInLostConnectionState;


		/// <summary>
		/// This is still true during the lost-connection grace period. It throws a
		/// NullReferenceException if read before any instance has run Awake.
		/// </summary>
		public static bool IsConnected
		{
			get
			{
				return instance.currentState != NetworkTestState.STATE_DISCONNECTED;
			}
		}


		void Awake ()
		{
			// Make sure there can only be one instance of us existing.
			if (instance != null && instance != this) {
				// The first instance to awake is kept and any later copies are destroyed, so the
				// state machine only ever runs once.
				GameObject.Destroy (this.gameObject);

				return;
			}

			instance = this;
			timeLeftToNextEvaluation = timeBetweenEvaluations;

			// Only test connection in awake. No visual stuff.
			bool connection = PerformNetworkTest ();

			if (connection) {
				currentState = NetworkTestState.STATE_CONNECTED;
			}
			else {
				currentState = NetworkTestState.STATE_DISCONNECTED;
			}


			// crappy hack to make the game go in to internet test scene on initial connect/disconnect.
			PlayerPrefs.DeleteKey ("InitialSyncDone");
		}


		void Start ()
		{
			// Make sure game object will not be destroyed on scene load.
			GameObject.DontDestroyOnLoad (this.gameObject);
			timeLeftToNextEvaluation = timeBetweenEvaluations;

			// Do this in start just to get all visuals enabled
			if (IsConnected) {
				// Awake only records the state. Scene loading waits until Start, so it happens
				// after every object in the scene has awoken.
				HandleConnectionAquired ();
			}
		}


		void HandleConnectionAquired ()
		{
			Debug.Log ("ConnectionTest: Just aquired connection");

			if (stayInScene) {
				return;
			}

			// Awake deletes this key, so the first acquisition in a run goes to the sign-in scene
			// unless the key has been set again since.
			if (!PlayerPrefs.HasKey ("InitialSyncDone")) {
				SceneManager.LoadScene ("SignInScene");

				return;
			}

			if (!tactical.storeandaccount.AccountManager.IsAuthenticated) {

				// Make sure we go directly to main menu if this happens.
				// We only end up here in rare custom cases where the main menu scene is not in the scene queue.
				MenuManager.goDirectlyToMainMenu = true;

				SceneManager.LoadScene ("SignInScene");
			}
			else {
				MenuManager.goDirectlyToMainMenu = true;

				SceneManager.LoadScene ("MainMenu");
			}
		}


		void HandleConnectionLost ()
		{
			Debug.Log ("ConnectionTest: Just lost connection");

			if (SceneManager.GetActiveScene ().name != "ConnectionTestScene") {
				SceneManager.LoadScene ("ConnectionTestScene");
			}
		}


		bool PerformNetworkTest ()
		{
			Debug.Log ("PERFORMING TEST");

			if (simulateOffline) {
				return false;
			}

			bool returnValue = Application.internetReachability != NetworkReachability.NotReachable;

			return returnValue;
		}


		void UpdateConnectedState ()
		{
			timeLeftToNextEvaluation -= Time.deltaTime;

			if (timeLeftToNextEvaluation > 0.0f) {
				return;
			}

			if (!PerformNetworkTest ()) {
				// A failed check starts a grace period instead of switching scenes. With the
				// defaults, about 5 s of downtime passes before the connection-test scene loads.
				timeLeftInLostConnectionState = maxAllowedDownTime;

				Debug.Log ("ConnectionTest: Enter lost_connection state");

				currentState = NetworkTestState.STATE_LOST_CONNECTION;
			}

			timeLeftToNextEvaluation = timeBetweenEvaluations;
		}


		void UpdateLostConnectionState ()
		{
			// The down timer runs every frame, but the recovery check only runs once per
			// evaluation interval.
			timeLeftInLostConnectionState -= Time.deltaTime;

			// If we have been in lost connection state for too long, we go into fully disconnected state.
			if (timeLeftInLostConnectionState <= 0.0f) {
				HandleConnectionLost ();

				// Resetting the interval makes the disconnected state wait a full interval before
				// its first recheck.
				timeLeftToNextEvaluation = timeBetweenEvaluations;

				Debug.Log ("ConnectionTest: Enter disconnected state");

				currentState = NetworkTestState.STATE_DISCONNECTED;

				return;
			}

			timeLeftToNextEvaluation -= Time.deltaTime;

			if (timeLeftToNextEvaluation > 0.0f) {
				return;
			}

			// If we are back connected, we go back to connected state.
			if (PerformNetworkTest ()) {
				Debug.Log ("ConnectionTest: Enter connected state");

				currentState = NetworkTestState.STATE_CONNECTED;
			}

			timeLeftToNextEvaluation = timeBetweenEvaluations;
		}


		void UpdateDisconnectedState ()
		{
			timeLeftToNextEvaluation -= Time.deltaTime;

			if (timeLeftToNextEvaluation > 0.0f) {
				return;
			}

			// If player has gotten back connection;
			// We send player back to internet test scene so that we confirm we actually can use the
			// network and let the correct scene loign management things happen (like login etc).
			if (PerformNetworkTest ()) {
				HandleConnectionAquired ();

				Debug.Log ("ConnectionTest: Enter connected state");

				currentState = NetworkTestState.STATE_CONNECTED;
			}

			timeLeftToNextEvaluation = timeBetweenEvaluations;
		}


		void Update ()
		{
			switch (currentState) {
			case NetworkTestState.STATE_CONNECTED:
				UpdateConnectedState ();
				break;
			case NetworkTestState.STATE_LOST_CONNECTION:
				UpdateLostConnectionState ();
				break;
			case NetworkTestState.STATE_DISCONNECTED:
				UpdateDisconnectedState ();
				break;
			}
		}
	}
}
