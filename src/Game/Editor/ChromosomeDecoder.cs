/*
 * Scores a chromosome read as consecutive (unit type, unit count) gene pairs against target ranges
 * for total weighted value and total unit count, a minimum number of distinct types, and a set of
 * required types. Evaluate first rejects any pair whose type is outside the table or excluded, or
 * whose count is zero, and gives it INVALID_FITNESS_SCORE. Otherwise it sums weight times count,
 * counts units and gathers distinct type names. A chromosome meeting every target is marked
 * fittest; any other gets the sum of four graded partial scores. EvaluateAsString walks the same
 * pairs to build a readable summary.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using Game.Unit;

namespace Game.Editor {
	public class ChromosomeDecoder {
		/// <summary>
		/// Floor added to every partial score and used alone for invalid chromosomes, so no score
		/// the decoder sets is zero.
		/// </summary>
		private const float INVALID_FITNESS_SCORE = 0.00001f;

		private UnitDataPool unitDataPool;
		private IntRange targetValueRange, targetUnitCountRange;
		private int targetUniqueCount;

		/// <summary>
		/// Distinct unit type names of the chromosome being decoded; both evaluation methods clear
		/// it first, so names never carry over between calls.
		/// </summary>
		private List<string> unitTypeList = new List<string>();
		private List<string> exceptionList;
		private List<string> requiredList;

		public ChromosomeDecoder (UnitDataPool unitDataPool, IntRange targetValueRange, IntRange targetUnitCountRange, int targetUniqueCount, List<string> exceptionList, List<string> requiredList) {
			this.unitDataPool = unitDataPool;
			this.targetValueRange = targetValueRange;
			this.targetUnitCountRange = targetUnitCountRange;
			this.targetUniqueCount = targetUniqueCount;
			this.exceptionList = exceptionList;
			Assertion.AssertNotNull(exceptionList, "exceptionList");
			this.requiredList = requiredList;
			Assertion.AssertNotNull(requiredList, "requiredList");
		}

		/// <summary>
		/// Produces a line such as "Runner: 4; " per pair, then total value, unit count and unique
		/// count; an invalid chromosome yields only "Invalid chromosome".
		/// </summary>
		public string EvaluateAsString(Chromosome chromosome) {
			unitTypeList.Clear();

			if (!IsValidChromosome(chromosome)) {
				return "Invalid chromosome";
			}

			StringBuilder buf = new StringBuilder();

			int totalValue = 0;
			int lastUnitValue = 0;

			int totalUnitCount = 0;

			for (int i = 0; i < chromosome.GetGeneCount(); i++) {
				Gene gene = chromosome.GetGeneAt(i);

				// Even indices (i + 1 odd) hold type genes and odd indices hold the count for the
				// type just before them, so index 0 is a type and index 1 its count.
				if (((i + 1) & 1) == 1) {
					// type gene
					string unitName = EditorConstants.ENEMY_UNIT_TYPES[gene.ByteValue];
					if (!unitTypeList.Contains(unitName)) {
						unitTypeList.Add(unitName);
					}

					buf.Append(unitName + ": ");
					// Kept for the following count gene to multiply; e.g. weight 5 with count 3
					// adds 15 to the total.
					lastUnitValue = GetUnitValue(gene);
				} else {
					// count gene
					totalValue += lastUnitValue * gene.ByteValue;

					totalUnitCount += gene.ByteValue;

					buf.Append(gene.ByteValue + "; \n");
				}
			}

			buf.Append("\nTotal Value: " + totalValue + "\n");

			buf.Append("Unit Count: " + totalUnitCount + "\n");

			buf.Append("Unique Count: " + unitTypeList.Count + "\n");

			return buf.ToString();
		}

		public void Evaluate(Chromosome chromosome) {
			unitTypeList.Clear();

			int numGenes = chromosome.GetGeneCount();
			// Pairs need an even gene count; an odd count would leave a last type gene without a
			// count.
			Assertion.Assert(chromosome.GetGeneCount() % 2 == 0, "Number of genes should be even.");

			if (!IsValidChromosome(chromosome)) {
				chromosome.SetFitnessScore(INVALID_FITNESS_SCORE);
				return;
			}

			int totalValue = 0;
			int lastUnitValue = 0;

			int totalUnitCount = 0;

			for (int i = 0; i < numGenes; i++) {
				Gene gene = chromosome.GetGeneAt(i);

				if (((i + 1) & 1) == 1) {
					// type gene
					string unitName = EditorConstants.ENEMY_UNIT_TYPES[gene.ByteValue];

					if (!unitTypeList.Contains(unitName)) {
						unitTypeList.Add(unitName);
					}

					lastUnitValue = GetUnitValue(gene);
				} else {
					// count gene
					totalValue += lastUnitValue * gene.ByteValue;

					totalUnitCount += gene.ByteValue;
				}
			}

			// Marked fittest only when all four targets are met; anything short of that gets a
			// graded score instead.
			if (IsFittest(totalValue, totalUnitCount, unitTypeList)) {
				chromosome.MarkAsFittest();
			} else {
				chromosome.SetFitnessScore(ComputeFitnessScore(totalValue, totalUnitCount, unitTypeList));
			}
		}

		private bool IsFittest(int totalValue, int totalUnitCount, List<string> unitList) {
			return targetValueRange.IsWithinRange(totalValue)
				&& targetUnitCountRange.IsWithinRange(totalUnitCount)
				&& IsFittestUniqueCount(unitList.Count)
				&& IsFittestRequiredSet(unitList);
		}

		private bool IsFittestUniqueCount(int actualUniqueCount) {
			// The greater-or-equal test yields 0 once the distinct count reaches the target and
			// 1000000 below it, so only zero passes.
			float delta = EvaluateDifference(targetUniqueCount, actualUniqueCount, Inequality.GREATER_THAN_OR_EQUAL);
			return Comparison.TolerantEquals(delta, 0.0f);
		}

		/// <summary>
		/// Each part is about 1/(1 + miss), so a chromosome close on all four targets scores near
		/// 4, while each missed pass/fail test pulls its part down to almost the floor.
		/// </summary>
		private float ComputeFitnessScore(int totalValue, int totalUnitCount, List<string> unitList) {
			float score = 0.0f;

			score += ComputeNumericFitnessScore(targetValueRange, totalValue);
			score += ComputeNumericFitnessScore(targetUnitCountRange, totalUnitCount);
			score += ComputeNumericFitnessScore(targetUniqueCount, unitList.Count, Inequality.GREATER_THAN_OR_EQUAL);
			score += ComputeRequiredSetScore(unitList);

			return score;
		}

		private float ComputeRequiredSetScore(List<string> unitList) {
			// With no required types this part takes its top value, 1 plus the floor, adding the
			// same amount to every chromosome.
			if (requiredList.Count == 0) {
				return 1.0f + INVALID_FITNESS_SCORE;
			}

			int actualCount = 0;
			foreach (string unitName in requiredList) {
				if (unitList.Contains(unitName)) {
					actualCount++;
				}
			}
			// Compares how many required types appear with how many are required; e.g. 2 of 3
			// present gives a difference of 1 and a score of 0.5 plus the floor.
			return ComputeNumericFitnessScore(requiredList.Count, actualCount, Inequality.EQUAL);
		}

		private bool IsFittestRequiredSet(List<string> unitList) {
			if (requiredList.Count == 0) {
				return true;
			}

			int actualCount = 0;
			foreach (string unitName in requiredList) {
				if (unitList.Contains(unitName)) {
					actualCount++;
				}
			}
			return actualCount == requiredList.Count;
		}

		/**
		 * 	Numeric score = 1/(1+x)
		 *  where x = 0 inside the range, else the minimum absolute difference from both boundaries
		 */
		private float ComputeNumericFitnessScore(IntRange targetRange, int computedValue) {
			// Example: range 100 to 150 and value 90 give distances 10 and 60, so minDiff is 10
			// and the score is 1/11 plus the floor; any value inside the range scores 1 plus the
			// floor.
			int diffFromStart = Mathf.Abs(targetRange.Start - computedValue);
			int diffFromEnd = Mathf.Abs(targetRange.End - computedValue);

			int minDiff = targetRange.IsWithinRange(computedValue) ? 0 : Mathf.Min(diffFromStart, diffFromEnd);
			return INVALID_FITNESS_SCORE + (1.0f / (minDiff + 1.0f));
		}

		/**
		 * Numeric score = 1/(1+x)
		 */ 
		private float ComputeNumericFitnessScore(int targetValue, int computedValue, Inequality inequality = Inequality.EQUAL) {
			float diff = EvaluateDifference(targetValue, computedValue, inequality);
			return INVALID_FITNESS_SCORE + (1.0f / (diff + 1.0f));
		}

		/// <summary>
		/// EQUAL returns the absolute difference; every other inequality is pass/fail, 0 when it
		/// holds and 1000000 otherwise, which makes the numeric score about 0.000001 plus the
		/// floor.
		/// </summary>
		private float EvaluateDifference(int targetValue, int computedValue, Inequality inequality) {
			float diff = 1000000.0f;

			switch (inequality) {
				case Inequality.EQUAL:
					diff = Mathf.Abs(targetValue - computedValue);
					break;
				case Inequality.GREATER_THAN:
					if (computedValue > targetValue) {
						diff = 0;
					}
					break;
				case Inequality.GREATER_THAN_OR_EQUAL:
					if (computedValue >= targetValue) {
						diff = 0;
					}
					break;
				case Inequality.LESS_THAN:
					if (computedValue < targetValue) {
						diff = 0;
					}
					break;
				case Inequality.LESS_THAN_OR_EQUAL:
					if (computedValue <= targetValue) {
						diff = 0;
					}
					break;
			}

			return diff;
		}

		private bool IsValidChromosome(Chromosome chromosome) {
			for (int i = 0; i < chromosome.GetGeneCount(); i++) {
				Gene gene = chromosome.GetGeneAt(i);

				// A type gene must index the unit table and not name an excluded type, and a count
				// gene must be nonzero; either failure rejects the whole chromosome.
				if (((i + 1) & 1) == 1) {
					// type gene
					if (!IsValidTypeGene(gene)) {
						return false;
					}
				} else {
					// count gene
					if (gene.ByteValue <= 0) {
						return false;
					}
				}
			}

			return true;
		}

		private enum Inequality {
			EQUAL,
			LESS_THAN,
			LESS_THAN_OR_EQUAL,
			GREATER_THAN,
			GREATER_THAN_OR_EQUAL
		}

		private bool IsValidTypeGene(Gene gene) {
			// Checked before the table lookup so an out-of-range byte returns false instead of
			// throwing.
			if (gene.ByteValue < 0 || gene.ByteValue >= EditorConstants.ENEMY_UNIT_TYPES.Length) {
				return false;
			}
			return !exceptionList.Contains(EditorConstants.ENEMY_UNIT_TYPES[gene.ByteValue]);
		}

		private int GetUnitValue(Gene gene) {
			string unitName = EditorConstants.ENEMY_UNIT_TYPES[gene.ByteValue];
			// Weight of the unit named by the type gene, read from the unit data pool.
			return unitDataPool.GetUnitData(unitName).WeightValue;
		}


	}
}
