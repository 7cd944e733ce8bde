/*
 * Keeps the visible tiles of a carrier object in step with its logic tiles as the carrier rotates.
 * Init sets up the logic tile set with the carrier's field bounds, enables only the tiles at the
 * logic tiles' current coordinates, and subscribes to the carrier's clockwise-rotate event. Each
 * rotation then turns every logic tile and re-applies the enabled set. The remaining methods query
 * the logic tiles: which butt type they hold, the coordinate with the largest x + y, and the
 * averaged world position of the tiles of a given butt type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CustomDecorationRelated
{
    public class CarrierTileSetCtrl : MonoBehaviour
    {
        [SerializeField]
        private LogicTileSetCtrl myCarrierTileSetCtrl;

        private TileSetHolder myTileSetHolder;


        /// <summary>
        /// Must run before any other call here, because it stores the tile holder that the other
        /// methods read. The field bounds come from the carrier and are not derived from the logic
        /// tiles.
        /// </summary>
        public void Init(ObjectMovable my_carrier, TileSetHolder my_tile_set_holder)
        {
            myTileSetHolder = my_tile_set_holder;
            myCarrierTileSetCtrl.InitWithFieldEdge(this.name, my_carrier.FieldMaxX, my_carrier.FieldMaxY);

            //init enable active tiles
            myTileSetHolder.EnableTilesOnlyInProvidedList(myCarrierTileSetCtrl.GetAllCurLocalTileCoords());

            // On each carrier rotation the logic tile coordinates are updated first and the
            // enabled tiles second, so the tile holder always receives the post-rotation
            // coordinates.
            my_carrier.onClockwiseRotateHandler += OnCarrierClockwiseRotate;
        }

        private void OnCarrierClockwiseRotate(object sender, System.EventArgs e)
        {
            myCarrierTileSetCtrl.OnClockwiseRotate();
            EnableTilesDefinedByLogicTiles();
        }

        public void EnableTilesDefinedByLogicTiles()
        {
            myTileSetHolder.EnableTilesOnlyInProvidedList(myCarrierTileSetCtrl.GetAllCurLocalTileCoords());
        }

        public LogicTile FindLogicTileWithTileCoord(Vector2Int tile_coord)
        {
           return myCarrierTileSetCtrl.FindLogicTileWithTileCoord(tile_coord);
        }

        /// <summary>
        /// Up_Butt_2 takes priority over Up_Butt_1: a set containing both returns 2, and a set
        /// containing neither returns 0.
        /// </summary>
        public int GetNumOfButtType()
        {
            if(CheckIfLogicTilesContainType(CarryGridType.Up_Butt_2))
            {
                return 2;
            }
            else if(CheckIfLogicTilesContainType(CarryGridType.Up_Butt_1))
            {
                return 1;
            }

            return 0;
        }

        private bool CheckIfLogicTilesContainType(CarryGridType check_type)
        {
            foreach(var lt in myCarrierTileSetCtrl.GetAllLogicTiles())
            {
                if(lt.carryGridType == check_type)
                {
                    return true;
                }
            }

            return false;
        }

        //get the tile coord of the logic tile with the largest x + y
        public Vector2Int GetFarthestCoordOfMyLogicSet()
        {
            List<LogicTile> LTList = myCarrierTileSetCtrl.GetAllLogicTiles();

            // maxSum starts at 0 and the comparison is strict, so a coordinate with x + y <= 0 is
            // never picked, and (0,0) is returned when no tile has a positive sum. On ties the
            // earlier tile in array order wins: of (2,1) and (1,2), both summing to 3, the first
            // one listed is kept.
            Vector2Int res = Vector2Int.zero;
            int maxSum = 0;

            foreach(var ltile in LTList)
            {
                Vector2Int tmpCoord = ltile.GetCurLocalTileCoord();
                int tmpSum = tmpCoord.x + tmpCoord.y;

                if(tmpSum> maxSum)
                {
                    res = tmpCoord;
                    maxSum = tmpSum;
                }
            }

            return res;
             
        }

        /// <summary>
        /// Averages the world positions of the tile containers under every logic tile of butt_type;
        /// two butt tiles at world x 1 and 3 give x 2. Tiles whose container is missing are logged
        /// and skipped, so they do not count toward the average. Returns false with butt_pos left
        /// at zero when no matching tile is found.
        /// </summary>
        public bool GetButtSpotPos(CarryGridType butt_type, out Vector2 butt_pos)
        {
            List<LogicTile> myLogicTileList= myCarrierTileSetCtrl.GetAllLogicTiles();
            butt_pos = Vector2.zero;

            Vector2 posSum = Vector2.zero;
            int numOfButts = 0;

            //find UpLeft-most, which usually has only one
            int minXOfButt = 999, minYOfButt = 999;

            foreach(var ltile in myLogicTileList)
            {
                if(ltile.carryGridType == butt_type)
                {
                    Vector2Int tmpCoord = ltile.GetCurLocalTileCoord();
                    TileContainer tmpTileCtnr= myTileSetHolder.GetTileByTileCoord(tmpCoord,false);

                    if(tmpTileCtnr == null)
                    {
                        Debug.LogError("cannot find " + tmpCoord + " in " + myTileSetHolder.name);
                        continue;
                    }

                    if(minXOfButt > tmpCoord.x)
                    {
                        minXOfButt = tmpCoord.x;
                    }

                    if(minYOfButt > tmpCoord.y)
                    {
                        minYOfButt = tmpCoord.y;
                    }

                    

                    numOfButts++;
                    posSum += (Vector2)tmpTileCtnr.transform.position;
                }
            }

            if(numOfButts == 0)
            {
                Debug.LogError("cannot find any tile that is " + butt_type + " in " + myTileSetHolder.name);
                return false;
            }

            // The minimum x and minimum y are tracked separately, so this corner need not be a
            // butt tile itself. It only has to exist in the holder; otherwise the already-summed
            // average is discarded and false is returned.
            Vector2Int upLeftOfButtContainer = new Vector2Int(minXOfButt, minYOfButt);
            if(myTileSetHolder.GetTileByTileCoord(upLeftOfButtContainer,false)==null)
            {
                Debug.LogError("cannot find origin " + upLeftOfButtContainer + " in " + myTileSetHolder.name);
                return false;

            }

            butt_pos = posSum / numOfButts;
            return true;

        }

     





    }




}
