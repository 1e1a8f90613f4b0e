/*
 * Turns the occupancy of a cell's neighbours in a sparse tile map into a tile index for
 * autotiling. GetTileId builds a neighbour bit mask, either from the four edges only (GetBitMask4)
 * or from the edges plus corners (GetBitMask8). It then looks the mask up in a dictionary that the
 * constructor builds by inverting one of two fixed tables, where the position of an entry is the
 * tile index. CheckTile decides for each offset whether a neighbour counts, using the optional
 * predicate. The B constants and the TileNeighbour flags carry the same bit values, so table
 * entries and computed masks compare directly.
 */
namespace PP2D {
    using System.Collections.Generic;
    using UnityEngine;

    public class PP2D_BitMapper<T> where T : class {
        /// <summary>
        /// The index is the tile id and the value is the four-edge mask it stands for. The 16
        /// entries hold every combination of B1, B3, B5 and B7 once, so every mask GetBitMask4 can
        /// return is present. Example: a cell with only a Down neighbour gives mask 16, which is B5
        /// at index 0, so tile id 0.
        /// </summary>
        private readonly int[] TILE_ID_TO_BITS_4 = {
            B5, B5|B7, B5|B7|B3, B5|B3,
            B5|B1, B5|B7|B1, B5|B7|B3|B1, B5|B3|B1,
            B1, B7|B1, B7|B3|B1, B3|B1,
            B0, B7, B7|B3, B3
        };

        /// <summary>
        /// Same layout for eight-neighbour masks, with 47 entries. A corner bit (B2, B4, B6, B8)
        /// appears only together with both edge bits beside it, which is the form GetBitMask8
        /// produces. Example: all eight neighbours give 255, found at index 12.
        /// </summary>
        private readonly int[] TILE_ID_TO_BITS_8 = {
            B5, 
            B7|B6|B5, 
            B7|B6|B5|B4|B3, 
            B5|B4|B3, 

            B7|B5, 
            B7|B5|B3, 
            B5|B3, 
            B8|B7|B5|B4|B3|B2|B1,  

            B8|B7|B5|B3|B2|B1, 
            B8|B7|B6|B5|B3|B2|B1, 
            B5|B1, 
            B8|B7|B6|B5|B1,

            B8|B7|B6|B5|B4|B3|B2|B1, 
            B5|B4|B3|B2|B1, 
            B7|B5|B1, 
            B0,            
            
            B5|B3|B1, 
            B7|B5|B4|B3|B2|B1, 
            B7|B5|B3|B1, 
            B8|B7|B6|B5|B3|B1,
            
            B1, 
            B8|B7|B1, 
            B8|B7|B3|B2|B1, 
            B3|B2|B1,

            B7|B1, 
            B7|B3|B1,
            B3|B1,
            B7|B6|B5|B4|B3|B2|B1,
        
            B7|B6|B5|B4|B3|B1, 
            B8|B7|B6|B5|B4|B3|B1, 
            B7|B5|B4|B3,
            B5|B3|B2|B1,

            B8|B7|B5|B1, 
            B7|B6|B5|B3, 
            B7|B5|B3|B2|B1, 
            B8|B7|B5|B3|B1,

            B7|B6|B5|B3|B2|B1, 
            B7, 
            B7|B3, 
            B3,

            B7|B6|B5|B1, 
            B8|B7|B3|B1, 
            B7|B3|B2|B1, 
            B5|B4|B3|B1,

            B7|B5|B4|B3|B1, 
            B7|B6|B5|B3|B1, 
            B8|B7|B5|B4|B3|B1
        };

        /// <summary>
        /// Reverse lookups from mask to tile id, built once per instance in the constructor. A mask
        /// missing from them makes the indexer throw KeyNotFoundException.
        /// </summary>
        private Dictionary<int, int> _bit4Mapping;
        private Dictionary<int, int> _bit8Mapping;

        /// <summary>
        /// Bit values of the table masks. B1 to B8 equal Up, UpLeft, Left, Leftdown, Down,
        /// DownRight, Right and RightUp of TileNeighbour in that order, and B0 is the empty mask.
        /// </summary>
        const int B0 = 0;
        const int B1 = 1;
        const int B2 = 2;
        const int B3 = 4;
        const int B4 = 8;
        const int B5 = 16;
        const int B6 = 32;
        const int B7 = 64;
        const int B8 = 128;


        /// <summary>
        /// The table fields are initialised before this body runs, so both arrays are ready to
        /// invert.
        /// </summary>
        public PP2D_BitMapper() {
            _bit4Mapping = CreateMapping(TILE_ID_TO_BITS_4);
            _bit8Mapping = CreateMapping(TILE_ID_TO_BITS_8);
        }

        /// <summary>
        /// For a bit type other than Bit4 or Bit8 the starting mask of -1 is never looked up, and
        /// BitToTileId returns -1; PP2D_TileSet.GetObjectPrefab reads that -1 as a choice from all
        /// prefabs.
        /// </summary>
        public int GetTileId(PP2D_TileMap2D<T> map, PP2D_Vec2i coord, PP2D_BitType bitType, System.Predicate<T> predicate = null) {
            int bitMask = -1;
            if(bitType == PP2D_BitType.Bit4) {
                bitMask = GetBitMask4(map, coord, predicate);
            } else if (bitType == PP2D_BitType.Bit8) {
                bitMask = GetBitMask8(map, coord, predicate);
            }
            return BitToTileId(bitType, bitMask);
        }

        /// <summary>
        /// A neighbour counts only when the map holds a non-null tile at the cell plus the offset
        /// and the predicate is null or accepts that tile. Empty cells and rejected tiles both
        /// leave their bit clear.
        /// </summary>
        private bool CheckTile(PP2D_TileMap2D<T> map, PP2D_Vec2i tileId, PP2D_Vec2i offset, System.Predicate<T> predicate) {
            PP2D_Vec2i targetCoord = tileId + offset;
            T tile = map.GetTileAt(targetCoord);

            if(tile != null) {
                if (predicate == null || predicate(tile)) {
                    return true;
                }
            }
            return false;
        }

        private bool CheckDown(PP2D_TileMap2D<T> map, PP2D_Vec2i tileId, System.Predicate<T> predicate) {
            return CheckTile(map, tileId, PP2D_Vec2i.Down, predicate);
        }

        private bool CheckUp(PP2D_TileMap2D<T> map, PP2D_Vec2i tileId, System.Predicate<T> predicate) {
            return CheckTile(map, tileId, PP2D_Vec2i.Up, predicate);
        }
        private bool CheckLeft(PP2D_TileMap2D<T> map, PP2D_Vec2i tileId, System.Predicate<T> predicate) {
            return CheckTile(map, tileId, PP2D_Vec2i.Left, predicate);
        }

        private bool CheckRight(PP2D_TileMap2D<T> map, PP2D_Vec2i tileId, System.Predicate<T> predicate) {
            return CheckTile(map, tileId, PP2D_Vec2i.Right, predicate);
        }

        private bool CheckRightUp(PP2D_TileMap2D<T> map, PP2D_Vec2i tileId, System.Predicate<T> predicate) {
            return CheckTile(map, tileId, PP2D_Vec2i.UpRight, predicate);
        }
        private bool CheckUpLeft(PP2D_TileMap2D<T> map, PP2D_Vec2i tileId, System.Predicate<T> predicate) {
            return CheckTile(map, tileId, PP2D_Vec2i.UpLeft, predicate);
        }

        private bool CheckLeftDown(PP2D_TileMap2D<T> map, PP2D_Vec2i tileId, System.Predicate<T> predicate) {
            return CheckTile(map, tileId, PP2D_Vec2i.DownLeft, predicate);
        }
        private bool CheckDownRight(PP2D_TileMap2D<T> map, PP2D_Vec2i tileId, System.Predicate<T> predicate) {
            return CheckTile(map, tileId, PP2D_Vec2i.DownRight, predicate);
        }





        /// <summary>
        /// Only the edges are tested here; corners never are. Example: tiles above and to the right
        /// give Up|Right = 1 + 64 = 65, which is B7|B1 at index 9 of the four-bit table.
        /// </summary>
        private int GetBitMask4(PP2D_TileMap2D<T> map, PP2D_Vec2i tileId, System.Predicate<T> predicate) {
            TileNeighbour bitMask = TileNeighbour.None;
            if (CheckUp(map, tileId, predicate)) 
                bitMask = bitMask | TileNeighbour.Up;

            if (CheckLeft(map, tileId, predicate)) 
                bitMask = bitMask | TileNeighbour.Left;

            if (CheckDown(map, tileId, predicate)) 
                bitMask = bitMask | TileNeighbour.Down;

            if (CheckRight(map, tileId, predicate)) 
                bitMask = bitMask | TileNeighbour.Right;

            return (int)bitMask;
        }
        
        /// <summary>
        /// The four edges are tested and counted first. A corner is then tested only when both
        /// edges beside it are set, so a diagonal tile that doesn't reach the cell through an edge
        /// never changes the mask.
        /// </summary>
        private int GetBitMask8(PP2D_TileMap2D<T> map, PP2D_Vec2i tileId, System.Predicate<T> predicate) {
            TileNeighbour bitMask = TileNeighbour.None;
            int neighbourCount = 0;

            bool up = false;
            bool left = false;
            bool down = false;
            bool right = false;

            if (CheckUp(map, tileId, predicate)) {
                bitMask = bitMask | TileNeighbour.Up;
                up = true;
                neighbourCount ++;
            }

            if (CheckLeft(map, tileId, predicate)) {
                bitMask = bitMask | TileNeighbour.Left;
                left = true;
                neighbourCount ++;
            }

            if (CheckDown(map, tileId, predicate)) {
                bitMask = bitMask | TileNeighbour.Down;
                down = true;
                neighbourCount ++;
            }

            if (CheckRight(map, tileId, predicate)) {
                bitMask = bitMask | TileNeighbour.Right;
                right = true;
                neighbourCount ++;
            }

            // With fewer than two edges no corner can have both of its edges set, so the edge mask
            // is already final.
            if (neighbourCount == 0 || neighbourCount == 1) {
                return (int)bitMask;
            }

            // Two edges are either adjacent or opposite, and only an adjacent pair passes one of
            // these tests, so at most one corner is checked. Example: Up and Down alone give 17,
            // which is B5|B1, tile id 10.
            if (neighbourCount == 2) {
                if (up && left) {
                    if (CheckUpLeft(map, tileId, predicate)) {
                        bitMask = bitMask | TileNeighbour.UpLeft;
                    }
                }

                if (left && down) {
                    if (CheckLeftDown(map, tileId, predicate)) {
                        bitMask = bitMask | TileNeighbour.Leftdown;
                    }
                }

                if (down && right) {
                    if (CheckDownRight(map, tileId, predicate)) {
                        bitMask = bitMask | TileNeighbour.DownRight;
                    }
                }

                if (right && up) {
                    if (CheckRightUp(map, tileId, predicate)) {
                        bitMask = bitMask | TileNeighbour.RightUp;
                    }
                }
                return (int)bitMask;
            }

            // With three edges, the missing one decides which two corners lie between present
            // edges. Missing Down leaves UpLeft and RightUp, missing Right leaves UpLeft and
            // Leftdown, and so on.
            if (neighbourCount == 3) {
                if (!down) {
                    if (CheckUpLeft(map, tileId, predicate)) {
                        bitMask = bitMask | TileNeighbour.UpLeft;
                    }
                    if (CheckRightUp(map, tileId, predicate)) {
                        bitMask = bitMask | TileNeighbour.RightUp;
                    }
                } else if (!right) {
                    if (CheckUpLeft(map, tileId, predicate)) {
                        bitMask = bitMask | TileNeighbour.UpLeft;
                    }
                    if (CheckLeftDown(map, tileId, predicate)) {
                        bitMask = bitMask | TileNeighbour.Leftdown;
                    }
                } else if (!up) {
                    if (CheckDownRight(map, tileId, predicate)) {
                        bitMask = bitMask | TileNeighbour.DownRight;
                    }
                    if (CheckLeftDown(map, tileId, predicate)) {
                        bitMask = bitMask | TileNeighbour.Leftdown;
                    }
                } else if (!left) {
                    if (CheckDownRight(map, tileId, predicate)) {
                        bitMask = bitMask | TileNeighbour.DownRight;
                    }
                    if (CheckRightUp(map, tileId, predicate)) {
                        bitMask = bitMask | TileNeighbour.RightUp;
                    }
                }
                return (int)bitMask;
            }

            // All four edges are present, so every corner is tested; a full ring of eight
            // neighbours gives 255.
            if (neighbourCount == 4) {
                if (CheckUpLeft(map, tileId, predicate)) {
                    bitMask = bitMask | TileNeighbour.UpLeft;
                }
                if (CheckLeftDown(map, tileId, predicate)) {
                    bitMask = bitMask | TileNeighbour.Leftdown;
                }
                if (CheckDownRight(map, tileId, predicate)) {
                    bitMask = bitMask | TileNeighbour.DownRight;
                }
                if (CheckRightUp(map, tileId, predicate)) {
                    bitMask = bitMask | TileNeighbour.RightUp;
                }           
                return (int)bitMask;
            }

            

            Debug.Log("Case didnt met the cases: " + bitMask);
            return (int)bitMask;
        }

        
        /// <summary>
        /// This dispatches on the same bit type GetTileId used to build the mask, so the mask is
        /// looked up in the matching table.
        /// </summary>
        private int BitToTileId(PP2D_BitType bitType, int bitMask) {
            if(bitType == PP2D_BitType.Bit4) 
                return Bit4ToTileId(bitMask);

            if(bitType == PP2D_BitType.Bit8)
                return Bit8ToTileId(bitMask);

            return -1;
        }

        /// <summary>
        /// This is a direct indexer lookup, so an unknown mask throws instead of returning a
        /// default.
        /// </summary>
        private int Bit4ToTileId(int bit4) {
            return _bit4Mapping[bit4];
        }

        private int Bit8ToTileId(int bit8) {
            return _bit8Mapping[bit8];
        }

        /// <summary>
        /// Neighbour bits run counter-clockwise from Up in a y-up grid. Their values must stay
        /// equal to B1 to B8, or computed masks won't match the table entries.
        /// </summary>
        [System.Flags]
        enum TileNeighbour {
            None = 0,
            Up = 0x1 << 0,
            UpLeft = 0x1 << 1,
            Left = 0x1 << 2,
            Leftdown = 0x1 << 3,
            Down = 0x1 << 4,
            DownRight = 0x1 << 5, 
            Right = 0x1 << 6,
            RightUp = 0x1 << 7,         
        }


        /// <summary>
        /// Inverts a table into mask → index. Dictionary.Add throws ArgumentException on a repeated
        /// key, so each table may list a mask only once.
        /// </summary>
        private static Dictionary<int,int> CreateMapping(int[] idArray) {
            Dictionary<int, int> mapping = new Dictionary<int, int>();
            for (int i = 0; i < idArray.Length; i++) {
                mapping.Add(idArray[i], i);
            }
            return mapping;
        }
    }
}
