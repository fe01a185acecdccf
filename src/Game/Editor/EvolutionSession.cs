/*
 * Drives an Evolution on the calling thread: Play produces one generation per second and blocks
 * until Stop sets the done flag, so Stop must come from another thread to end it.
 */
using UnityEngine;
using System.Threading;
using System;

namespace Game.Editor {
	public class EvolutionSession {
		private Evolution evolution;
		private bool sessionDone;
		private Action<int, string> actionOnEachGeneration;
		private string bestChromosome = string.Empty;
		
		public EvolutionSession(ChromosomeGenerator generator, ChromosomeDecoder decoder, int numChromosomes, Action<int, string> actionOnEachGeneration) {
			evolution = new Evolution(generator, decoder, numChromosomes);
			sessionDone = false;
			this.actionOnEachGeneration = actionOnEachGeneration;
		}
		
		public void Play() {
			int generationIndex = 0;
			while (!sessionDone) {
				Thread.Sleep(1000);
				generationIndex++;
				evolution.GenerateNextGeneration();
				Debug.Log("Generation "+generationIndex+": "+bestChromosome);
			}

			Debug.Log("Session done");
		}

		public void Stop() {
			sessionDone = true;
		}
	}
}
