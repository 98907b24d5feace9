/*
 * Hands out integers from [minValue, maxValue) in shuffled order: each value is drawn once before
 * the pool refills. GetRandom redraws once when it would repeat the previous value. When minValue
 * >= maxValue, the pool holds only 0.
 */
using UnityEngine;
using System.Collections;

public class Randomizer {

    ArrayList pool;

    int minValue = -1;
    int maxValue = 1;

    int lastValue = -1;

    public Randomizer( int count ) {
        minValue = 0;
        maxValue = count;
        Reset();
    }

    public Randomizer( int minValue, int maxValue ) {
        this.minValue = minValue;
        this.maxValue = maxValue;
        Reset();
    }

	public void Reset()
    {
        pool = new ArrayList();
        if (minValue < maxValue)
        {
            for (int i = minValue; i < maxValue; i++)
            {
                pool.Add(i);
            }
        }
        else
        {
            pool.Add(0);
        }
    }

    int getRandom()
    {
        int rnd = Random.Range(0, pool.Count);
        int n = (int)pool[rnd];
        pool.RemoveAt(rnd);

        if (pool.Count < 1)
        {
            Reset();
        }

        return n;
    }

    public int GetRandom()
    {
        int n = getRandom();
        // Only one retry is made, so the same value can still come up twice in a row, for example
        // across a refill.
        if (n == lastValue)
        {
            n = getRandom();
        }
        lastValue = n;
        return n;
    }
}
