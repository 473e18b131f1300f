using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// To use, first add values with: AddValue()<br />
/// Be sure to use GetValue() to retrieve the weighted value
/// </summary>
public class WeightedRandom {
    private struct WRPair {
        public int value;
        public float weight;
    }

    private float totalWeight;
    private List<WRPair> values = new List<WRPair>();

    /// <summary>
    /// Clears out the weighted values
    /// </summary>
    public void Clear() {
        values.Clear();
        totalWeight = 0;
    }

    /// <summary>
    /// Adds a new possible value, its not unique just add as many as you like
    /// </summary>
    /// <param name="value">The value that will be returned via GetValue() when its weight is selected</param>
    /// <param name="weight">The linear percentage of getting this value (in the sense of 1 value with 2 weight having twice the odds of a 1 weight value appearing)</param>
    public void AddValue(int value, float weight) {
        WRPair newPair = new WRPair();
        newPair.value = value;
        newPair.weight = Mathf.Max(0f, weight);
        values.Add(newPair);
        totalWeight += newPair.weight;
    }

    /// <summary>
    /// Removes ONE instance of val (first instance it comes accross) from the list of possible values<br />
    /// So if you have multiple 1's in the WeightedRandom class you will need to run the RemoveValue() method with 1 as the value multiple times depending on how many there are
    /// </summary>
    /// <param name="val">First val encountered will be removed</param>
    public void RemoveValue(int val) {
        for (int i = 0; i < values.Count; i++) {
            if (values[i].value == val) {
                totalWeight -= values[i].weight;
                values.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// Gets a return value
    /// </summary>
    /// <returns>A random integer with respect to its weight</returns>
    public int GetValue() {
        float rnd = Random.Range(0f, totalWeight);
        for (int i = 0; i < values.Count; i++) {
            if (rnd > values[i].weight) {
                rnd -= values[i].weight;
            } else {
                return values[i].value;
            }
        }
        return values[values.Count - 1].value;
    }

    /// <summary>
    /// Runs a GetValue() 100,000 times and writes the summary of values to console via Debug.Log()
    /// </summary>
    public void Test() {
        Clear();
        AddValue(0, 10);
        AddValue(1, 35);
        AddValue(2, 10);
        AddValue(3, 5);
        AddValue(4, 20);
        AddValue(5, 20);

        int[] counts = new int[6];

        for (int i = 0; i < 100000; i++) {
            int rnd = GetValue();
            counts[rnd]++;
        }

        Debug.Log(counts[0] + ", " + counts[1] + ", " + counts[2] + ", " + counts[3] + ", " + counts[4] + ", " + counts[5]);
        Clear();
    }
}
