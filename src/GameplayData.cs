/*
 * Puzzle assets extend TextData with a level number, puzzle type, two sprite lists and a map piece
 * count that defaults to 4. RiddleData and SymbolsData add nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RalbeTec.SMC
{
    public class PuzzleData : TextData
    {
        public int LevelNumber;        
        public PuzzleType Type;

        /// <summary>
        /// The 4 and 3 only set starting capacity; both lists start empty.
        /// </summary>
        public List<Sprite> SquareFigureTipList = new List<Sprite>(4);
        public List<Sprite> SymbolsList = new List<Sprite>(3);

        public int MapPieces = 4;
    }

    public class RiddleData : PuzzleData
    {
    }

    public class SymbolsData : PuzzleData
    {
    }

}
