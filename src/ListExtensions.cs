using System.Collections.Generic;
using UnityEngine;

namespace RalbeTec.SMC
{
    public static class ListExtensions
    {
        /// <summary>
        /// Shuffles the list in place, each order equally likely.
        /// </summary>
        public static void Shuffle(this List<int> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                int temp = list[i];
                list[i] = list[j];
                list[j] = temp;
            }
        }
    }
}
