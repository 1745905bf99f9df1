using System;
using System.Collections;
using UnityEngine;

namespace Teltavex.WorkSpacer {

	/// <summary>
	/// Lives on the Grid prefab. Once every object has run its Start, it runs the workers of the
	/// prefab one after the other: each gets StartWorking, and the next one starts when it calls back
	/// or when its timeout has passed, counted in unscaled time so a paused game does not stop it.
	/// </summary>
	public class WorkSpacer : MonoBehaviour {

		private WorkSpacerWorker currentWorker;
		private bool currentWorkerFinished;

		void Start() {
			StartCoroutine(runWorkers());
		}

		IEnumerator runWorkers() {
			// Starts run before the first frame's updates, so one frame later all of them have run.
			yield return null;

			WorkSpacerWorker[] workers = transform.root.GetComponentsInChildren<WorkSpacerWorker>();
			for (int i = 0; i < workers.Length; i++) {
				WorkSpacerWorker worker = workers[i];
				// Duplicates destroyed by their registration are skipped.
				if (worker == null) {
					continue;
				}

				currentWorker = worker;
				currentWorkerFinished = false;
				worker.workSpacer = this;
				float timeoutTime = Time.unscaledTime + worker.WorkSpacerWorkTimeout;

				try {
					worker.StartWorking();
				}
				catch (Exception exception) {
					Debug.LogException(exception);
					currentWorkerFinished = true;
				}

				while (!currentWorkerFinished && Time.unscaledTime < timeoutTime) {
					yield return null;
				}

				if (!currentWorkerFinished && Debug.isDebugBuild) {
					print("WORKSPACER: " + worker.GetType().Name + " timed out after " + worker.WorkSpacerWorkTimeout + "s");
				}
				worker.workSpacer = null;
				currentWorker = null;
			}
		}

		internal void WorkerFinished(WorkSpacerWorker worker) {
			if (worker == currentWorker) {
				currentWorkerFinished = true;
			}
		}
	}
}
