using UnityEngine;

namespace Teltavex.WorkSpacer {

	/// <summary>
	/// A start-up job that the WorkSpacer runs after every object has started, one job at a time, so
	/// the heavy work of the managers (ad SDK, downloads, sign-in) is spread out.
	/// </summary>
	public abstract class WorkSpacerWorker : MonoBehaviour {

		/// <summary>
		/// Seconds the WorkSpacer waits for WorkFinishedCallback before it goes on to the next worker.
		/// </summary>
		public float WorkSpacerWorkTimeout = 3f;

		/// <summary>
		/// Set by the WorkSpacer while this worker is the one running.
		/// </summary>
		internal WorkSpacer workSpacer;

		public abstract void StartWorking();

		/// <summary>
		/// Tells the WorkSpacer that this worker is done, so the next one can start at once.
		/// </summary>
		protected void WorkFinishedCallback() {
			if (workSpacer != null) {
				workSpacer.WorkerFinished(this);
			}
		}
	}
}
