using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Editor
{
	public class Chromosome
	{
		private List<Gene> genes;
		private const float MUTATION_RATE = 0.1f;
		private float fitnessScore;
		private bool fittest;

		//The Chromasome controls the probability range of it getting selected for cross over.
		//The more genes a cromosome has the wider range it will have for selection chance.
		private float rouletteFrom;
		private float rouletteTo;

		public Chromosome()
		{
			genes = new List<Gene>();
			fittest = false;
		}

		//A copy constructor that creates new genes with the same values.
		public Chromosome(Chromosome other)
		{
			// Only gene values are copied; fitness score, fittest flag and roulette range keep
			// their defaults.
			genes = new List<Gene>();
			for(int i = 0; i < other.GetGeneCount(); ++i)
			{
				Gene gene = other.GetGeneAt(i);
				this.Add(new Gene(gene.ByteValue));
			}
		}

		public void Add(Gene gene)
		{
			genes.Add(gene);
		}

		public int GetGeneCount()
		{
			return genes.Count;
		}

		public Gene GetGeneAt(int index)
		{
			return genes[index];
		}

		public void SetFitnessScore(float fitnessScore)
		{
			this.fitnessScore = fitnessScore;
		}

		public float GetFitnessScore()
		{
			return fitnessScore;
		}

		public void SetRoulette(float start, float end)
		{
			this.rouletteFrom = start;
			this.rouletteTo = end;
		}

		//my version of less than or equals
		private static bool TolerantLesserThanOrEquals(float a, float b)
		{
			return a < b || Mathf.Approximately(a, b);
		}

		public bool IsWithinRoulette(float rouletteValue)
		{
			// Half-open range [from, to); the tolerant lower bound keeps adjacent ranges from
			// leaving a float gap.
			return TolerantLesserThanOrEquals(this.rouletteFrom, rouletteValue) &&
				rouletteValue < rouletteTo;
		}

		//value crossover goes through chromosomes going though evey gene at a given start index
		//and swaps them between chromosomes
		public void Crossover(Chromosome other, int startIndex)
		{
			// Genes hold 4 bits each; with 3 genes, bits 0-11 exist, and startIndex 5 swaps gene 1
			// bits 1-3 plus all of gene 2.
			int maxBits = this.genes.Count * 4;
			for(int i = startIndex; i < maxBits; ++i)
			{
				Gene a = GetGeneAlongBitIndex(i);
				// other must have at least as many genes as this, or indexing past its list
				// throws.
				Gene b = other.GetGeneAlongBitIndex(i);
				int bitIndex = i % 4;
				SwapBit(a, b, bitIndex);
			}
		}

		private static void SwapBit(Gene a, Gene b, int index)
		{
			bool tempBit = a.IsOn(index);
			bool otherBit = b.IsOn(index);
			a.SetBit(index, otherBit);
			b.SetBit(index, tempBit);
		}

		//mutate chromosomes go through every bit and gives a chance to invert it.
		public void Mutate()
		{
			int maxBits = this.genes.Count * 4;
			for(int i = 0; i < maxBits; ++i)
			{
				float mutate = UnityEngine.Random.value;
				// Each bit flips with about a 10% chance.
				if(TolerantLesserThanOrEquals(mutate, MUTATION_RATE))
				{
					Gene gene = GetGeneAlongBitIndex(i);
					int bitIndex = i % 4;
					gene.Mutate(bitIndex);
				}
			}
		}

		//uses the index to find the corrrect gene along bit counts
		private Gene GetGeneAlongBitIndex(int index)
		{
			// Bit index 9 maps to gene 2, bit 1.
			return genes[index / 4];
		}

		public void MarkAsFittest()
		{
			this.fittest = true;
		}

		public bool Fittest
		{
			get
			{
				return this.fittest;
			}
		}

		public float RouletteFrom
		{
			get
			{
				return this.rouletteFrom;
			}
		}

		public float RouletteTo
		{
			get
			{
				return this.rouletteTo;
			}
		}
	}
}
