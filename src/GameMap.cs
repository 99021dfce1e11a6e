/*
 * A serializable level: a width by height grid stored row by row in mapArray, plus enemies, a move
 * limit, star thresholds and a color palette. For Json.NET the palette is exposed as a Color32
 * list named "palette", while the Color list is ignored. The effector array is created lazily with
 * width + height slots, all set to None. Helper members read cells, build a 2D copy, count stars
 * and test for several colors or for interactive objects.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using System.Collections.Generic;

    [Serializable]
    public class GameMap
    {
        public int worldID;
        public int mapID;
        public int id;
        public int width, height;
        public string data;
		public int MovesLimit = 30;
		public int[] MovesForStar;
		public int[] mapArray;
        public Enemy[] enemies;

		[Newtonsoft.Json.JsonIgnore]
		public List<Color> palette;

		private MapLineEffectors[] effectors;

		public bool isColored;

		public GameMap ()
		{
			// Three star thresholds, all zero until they are filled in.
			MovesForStar = new int[ 3 ];
		}

		[Newtonsoft.Json.JsonProperty( "palette" )]
		public List<Color32> xmlPalette
		{
			// Converts Color to Color32, and a null palette stays null.
			get
			{ 
				return GetXmlPalette( palette );
			}
			set
			{ 
				// Always stores a list: a null input gives an empty palette.
				palette = GetPalette( value );
			}
		}

		public MapLineEffectors[] Effectors
		{
			get
			{ 
				if ( effectors == null )
				{
					// Holds one slot per column followed by one slot per row, matching the offset
					// used in GetEffector.
					effectors = new MapLineEffectors[width + height];

					for ( int i = 0; i < effectors.Length; i++ )
					{
						effectors[i] = MapLineEffectors.None;
					}
				}

				return effectors;
			}

			set { effectors = value; }
		}

        public int[,] get2DArray()
        {
            int[,] array = new int[height, width];
            for (int i = 0; i < height; i++)
                for (int j = 0; j < width; j++)
                {
                    // Row-major layout: with width 3, cell (row 1, column 2) is at index 1 * 3 + 2
                    // = 5.
                    array[i, j] = mapArray[i * width + j];
                }
            return array;
        }

		public int getMapData( int x, int y )
		{
			// x is the column and y is the row.
			return mapArray[y * width + x];
		}
		
		public override string ToString()
		{			
			string str = "[GameMap: id:" + id + " width:" + width + " height:" + height;
			for ( int i = 0; i < height; i++ )
			{
				str += "\n";
				for ( int j = 0; j < width; j++ )
					str += mapArray[ i * width + j ].ToString() + "\t," ;
			}
			return str;			
		}

		/// <summary>
		/// Thresholds are checked from the last to the first; with 20, 15, 10 and 12 moves the
		/// result is 2 stars, and never fewer than 1.
		/// </summary>
		public int StarsEarned( int moves )
		{
			for ( int i = MovesForStar.Length - 1; i >= 0; i-- )
			{
				if ( moves <= MovesForStar[i] )
				{
					return i + 1;
				}
			}

			return 1;
		}

		private static List<Color32> GetXmlPalette( List<Color> src )
		{
			List<Color32> res = null;

			if ( src != null )
			{
				res = new List<Color32>();
				for (int i = 0; i < src.Count; i++)
				{
					res.Add( src[i] );
				}
			}

			return res;
		}

		private static List<Color> GetPalette( List<Color32> src )
		{
			List<Color> res = new List<Color>();

			if ( src != null )
			{
				for (int i = 0; i < src.Count; i++)
				{
					res.Add( src[i] );
				}
			}

			return res;
		}

		private MapLineEffectors GetEffector( int pos, bool isRow = true  )
		{
			int offset = 0;
			if ( isRow )
			{
				// Row slots come after the column slots. With width 4, row 2 reads index 6.
				offset += width;
			}

			return Effectors[pos + offset];
		}

		public bool HasMultipleColors
		{
			get 
			{ 
				if ( mapArray == null )
				{
					return false;
				}

				// -1 cells are skipped. The result is true as soon as a non-empty cell differs
				// from the first non-empty one, and a grid of only -1 cells gives false.
				int color = -1;
				foreach ( int cur in mapArray )
				{
					if ( cur == -1 )
					{
						continue;
					}

					if ( color == -1 )
					{
						color = cur;
					}
					else if ( color != cur )
					{
						return true;
					}
				}

				return false;
			}
		}

		public bool HasObjectsToInteract
		{
			get
			{
				if ( enemies != null && enemies.Length > 0 )
				{
					return true;
				}

				foreach ( MapLineEffectors effector in Effectors )
				{
					// Volcano effectors do not count as interactive.
					if ( effector != MapLineEffectors.None && effector != MapLineEffectors.Volcano )
					{
						return true;
					}
				}

				return false;
			}
		}
    }
