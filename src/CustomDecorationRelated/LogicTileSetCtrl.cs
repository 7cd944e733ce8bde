/*
 * Holds a serializable set of logic tiles, each with a default local coordinate and a carry grid
 * type, and tracks where each tile lands as its owner rotates clockwise. The set is initialized
 * either by scanning the tiles' defaults for the largest x and y, or with bounds passed in. Both
 * paths reset every tile to its default coordinate and facing. A tile's current coordinate is its
 * rotated base coordinate plus a translation that TileUtilities derives from the tile's facing and
 * the field bounds. Lookups by current coordinate return the first matching tile and log an error
 * when none matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CustomDecorationRelated
{
    [System.Serializable]
    public class LogicTileSetCtrl
    {
        public int FieldMaxX { get; private set; }
        public int FieldMaxY { get; private set; }


        [SerializeField]
        private LogicTile[] myLogicTiles;

        private string nameOfTrans;

        /// <summary>
        /// FieldMaxX and FieldMaxY only grow here. Tiles at (2,0) and (1,3) give bounds (2,3),
        /// negative coordinates never lower a bound, and a larger bound set earlier is kept.
        /// </summary>
        public void Init_FindFieldEdge(string trans_name)
        {
            foreach(LogicTile lt in this.myLogicTiles)
            {
                Vector2Int tmpLocalCoord = lt.defaultLocalTileCoord;

                if(tmpLocalCoord.x > FieldMaxX)
                {
                    FieldMaxX = tmpLocalCoord.x;
                }

                if(tmpLocalCoord.y > FieldMaxY)
                {
                    FieldMaxY = tmpLocalCoord.y;
                }
            }

            //init all
            foreach(LogicTile lt in this.myLogicTiles)
            {
                lt.Init(FieldMaxX, FieldMaxY);
            }

            nameOfTrans = trans_name;
        }

        /// <summary>
        /// Uses bounds supplied by the caller (CarrierTileSetCtrl passes the carrier's), which need
        /// not equal the tiles' own largest coordinates.
        /// </summary>
        public void InitWithFieldEdge(string trans_name, int field_max_x, int field_max_y)
        {
            this.FieldMaxX = field_max_x;
            this.FieldMaxY = field_max_y;

            foreach(LogicTile lt in this.myLogicTiles)
            {
                lt.Init(FieldMaxX, FieldMaxY);
            }

            nameOfTrans = trans_name;
        }

        /// <summary>
        /// Returns a new list on each call, so adding or removing entries leaves the array alone,
        /// but the LogicTile objects inside are the same instances.
        /// </summary>
        public List<LogicTile> GetAllLogicTiles()
        {
            List<LogicTile> res = new List<LogicTile>();
            foreach(LogicTile lg in this.myLogicTiles)
            {
                res.Add(lg);
            }

            return res;
        }

        public List<Vector2Int> GetAllCurLocalTileCoords()
        {
            List<Vector2Int> res = new List<Vector2Int>();
            foreach(LogicTile lt in this.myLogicTiles)
            {
                res.Add(lt.GetCurLocalTileCoord());
            }

            return res;
        }

        public void OnClockwiseRotate()
        {
            foreach(LogicTile lt in this.myLogicTiles)
            {
                lt.OnRotateClockwise();
            }

        }


        /// <summary>
        /// Compares current coordinates, not defaults, so the result changes after each rotation.
        /// Returns null with an error log when nothing matches.
        /// </summary>
        public LogicTile FindLogicTileWithTileCoord(Vector2Int tile_coord)
        {
            foreach (LogicTile lt in this.myLogicTiles)
            {
                Vector2Int tmpCoord = lt.GetCurLocalTileCoord();
                if (tile_coord == tmpCoord)
                {
                    return lt;
                }
            }

            Debug.LogError("cant find logic tile with " + tile_coord + " in " + this.nameOfTrans);
            return null;
        }

        /// <summary>
        /// A coordinate with no tile yields NotAssigned after logging.
        /// </summary>
        public CarryGridType GetCarryGridTypeBasedOnLocalTileCoord(Vector2Int local_tile_coord)
        {
            foreach(LogicTile lt in this.myLogicTiles)
            {

                Vector2Int tmpCoord = lt.GetCurLocalTileCoord();
                if(local_tile_coord == tmpCoord)
                {
                    return lt.carryGridType;
                }

            }

            Debug.LogError("cannot find logic local " + local_tile_coord + " in " + this.nameOfTrans);
            return CarryGridType.NotAssigned;
        }
    }

    /// <summary>
    /// Keeps rotation and placement apart: curPureRotation is the default coordinate rotated
    /// without any offset, and curDirec is a facing that rotates alongside it. The translation for
    /// that facing, computed from the field bounds, is added to give curLocalTileCoord.
    /// </summary>
    [System.Serializable]
    public class LogicTile
    {
        public Vector2Int defaultLocalTileCoord;
        public CarryGridType carryGridType;

        //pure rotation at disregard of any fixed bias of local coord
        private Vector2Int curPureRotation;


        private Vector2Int curLocalTileCoord;

        private int fieldMaxX, fieldMaxY;

        /// <summary>
        /// Init resets this to LeftOutside, so every fresh or re-initialized tile starts from the
        /// facing that matches its unrotated default coordinate.
        /// </summary>
        private Vector2Int curDirec = TileUtilities.LeftOutside; //default on left

        public Vector2Int GetCurLocalTileCoord()
        {
            return curLocalTileCoord;
        }

        /// <summary>
        /// Previews the next rotation with the same formula as OnRotateClockwise, without changing
        /// any state.
        /// </summary>
        public Vector2Int GetLocalTileCoordIfRotatedClockwise()
        {
            Vector2Int rotatedPureRotation = TileUtilities.ClockwiseRotate(curPureRotation);

            Vector2Int rotationBias = TileUtilities.GetTranslationBiasForDirec(TileUtilities.ClockwiseRotate(curDirec), fieldMaxX, fieldMaxY);

            return rotatedPureRotation + rotationBias;
        }

        /// <summary>
        /// Must run before rotating or previewing, since the bounds used for the translation stay
        /// zero until set here.
        /// </summary>
        public void Init(int field_max_x, int field_max_y)
        {
            curPureRotation = defaultLocalTileCoord;
            curLocalTileCoord = defaultLocalTileCoord;

            curDirec = TileUtilities.LeftOutside;

            this.fieldMaxX = field_max_x;
            this.fieldMaxY = field_max_y;
        }

        /// <summary>
        /// Pure rotation and facing turn together, and the coordinate is recomputed from them each
        /// time rather than accumulated, so repeated rotations build up no drift.
        /// </summary>
        public void OnRotateClockwise()
        {
            this.curPureRotation = TileUtilities.ClockwiseRotate(curPureRotation);
            this.curDirec = TileUtilities.ClockwiseRotate(curDirec);

            Vector2Int rotationBias = TileUtilities.GetTranslationBiasForDirec(curDirec, fieldMaxX, fieldMaxY);

            this.curLocalTileCoord = curPureRotation + rotationBias;


        }
    }





}
