/*
 * Generates a random dungeon on an integer grid and draws it into Unity tilemaps. Start runs a
 * fixed pipeline. Rooms are placed on floor with an empty border, and straight rays from each room
 * link it to rooms at lower y and lower x. Flood fills then label each connected group with a fill
 * number, and L-shaped tunnels join the smallest group to its nearest neighbour until one group
 * remains or a pass cap is hit. The labels are then reset and the grid is doubled into realFloor
 * and realRooms, which feed the wall and floor tiles, a minimap image and PNG, and the entrance
 * teleport. floor, tempField and rooms are shared by every step, and tempField is scratch space
 * that the fill methods copy to and from floor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using System.IO;

public class DungeonGen : MonoBehaviour
{
    /// <summary>
    /// Room geometry in the doubled grid: centre and size are the DungeonRoom values times two, so
    /// a 9-cell room becomes 18 cells wide and a centre at 14 becomes 28.
    /// </summary>
    public class FinalDungeonRoom
    {
        public int width;
        public int height;
        public int centerX;
        public int centerY;
        public int roomNumber;

    }

    /// <summary>
    /// Room on the base grid. cornerX and cornerY are its lowest cell, and the centre is corner
    /// plus half the size, which for odd sizes is the exact middle cell.
    /// </summary>
    public class DungeonRoom
    {
        public int width;
        public int height;
        public int centerX;
        public int centerY;
        public int cornerX;
        public int cornerY;
        public int roomNumber;
        /// <summary>
        /// Label of the connected group this room belongs to. It starts as roomNumber, is copied
        /// between rooms by the straight rays, and after each flood-fill pass is a colour above
        /// corridorInt shared by every room in the same group.
        /// </summary>
        public int fillNumber;
        public bool isBossRoom;
        public List<int> connectedRooms;

        public DungeonRoom(int wdth, int hght, int roomNum, bool isBoss)
        {
            this.width = wdth;
            this.height = hght;
            this.roomNumber = roomNum;
            this.fillNumber = roomNum;
            this.isBossRoom = isBoss;
            connectedRooms = new List<int>();
        }

        public void SetCenter(int x, int y)
        {
            this.centerX = x;
            this.centerY = y;
        }

        /// <summary>
        /// Reinitialises this instance as a non-boss room with a random width and height; the sizes
        /// given to the constructor are replaced.
        /// </summary>
        public void MakeRandomRoom(int minSize, int maxSize, int roomNum)
        {
            this.roomNumber = roomNum;
            this.fillNumber = roomNum;
            this.isBossRoom = false;
            connectedRooms = new List<int>();
            // Random.Range with int arguments excludes the upper bound, hence maxSize + 1 so that
            // maxSize itself can be rolled.
            this.width = UnityEngine.Random.Range(minSize, maxSize + 1);
            this.height = UnityEngine.Random.Range(minSize, maxSize + 1);
            // Even sizes are bumped up by one so the room has a single middle cell: with min 7 and
            // max 21, a roll of 8 becomes 9, 20 becomes 21, and 21 stays 21.
            if (this.width % 2 == 0)
                this.width++;
            if (this.height % 2 == 0)
                this.height++;
        }
    }

    /// <summary>
    /// Rectangular int grid indexed [x, y]. Cell codes used by the generator: 0 is empty, positive
    /// values below corridorInt are room cells or ray corridors, corridorInt marks tunnel cells,
    /// and values above it are flood-fill colours.
    /// </summary>
    public class DungeonField
    {
        public int[,] field;
        public int width;
        public int height;

        public DungeonField(int wdth, int hght)
        {
            Init(wdth, hght);
        }

        void Init(int wdth, int hght)
        {
            width = wdth;
            height = hght;
            field = new int[width, height];
            Clear();
        }

        /// <summary>
        /// Makes this grid an exact copy of copyFrom, reallocating only when the sizes differ; this
        /// lets tempField follow floor and later the doubled realFloor.
        /// </summary>
        public void CopyFrom(DungeonField copyFrom)
        {
            if (this.width != copyFrom.width || this.height != copyFrom.height)
            {
                this.width = copyFrom.width;
                this.height = copyFrom.height;
                this.field = new int[this.width, this.height];
            }
            for (int y = 0; y < this.height; y++)
            {
                for (int x = 0; x < this.width; x++)
                {
                    this.field[x, y] = copyFrom.field[x, y];
                }
            }
        }

        public void Clear()
        {
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    field[x, y] = 0;
                }
            }
        }

        /// <summary>
        /// Makes one placement attempt at a random corner. On success it writes roomNumber into
        /// every room cell and records the corner and centre on the room; ArrangeRooms supplies the
        /// retries.
        /// </summary>
        public bool ArrangeRoom(DungeonRoom room)
        {
            // The corner is drawn from 2 up to width - room.width - 3 (upper bound exclusive), so
            // a room starts at least two cells in from the low edge and ends at least three cells
            // before the high edge.
            int cornerX = UnityEngine.Random.Range(2, width - room.width - 2);
            int cornerY = UnityEngine.Random.Range(2, height - room.height - 2);
            if (CheckPlaceForRoom(cornerX, cornerY, room))
            {
                for (int y = cornerY; y < cornerY + room.height; y++)
                {
                    for (int x = cornerX; x < cornerX + room.width; x++)
                    {
                        this.field[x, y] = room.roomNumber;
                    }
                }
                // Integer halving: a 9-wide room at cornerX 10 spans 10..18 and gets centreX 14.
                room.SetCenter(cornerX + room.width / 2, cornerY + room.height / 2);
                room.cornerX = cornerX;
                room.cornerY = cornerY;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Rejects the spot unless the room and a border around it are empty. For a 9-wide room at
        /// cornerX 10 it checks x 8 through 21, two cells left of the room and three to its right,
        /// and the same holds for y. As a result, any two placed rooms are separated by at least
        /// two empty cells.
        /// </summary>
        bool CheckPlaceForRoom(int cornerX, int cornerY, DungeonRoom room)
        {
            for (int y = cornerY - 2; y < cornerY + room.height + 3; y++)
            {
                for (int x = cornerX - 2; x < cornerX + room.width + 3; x++)
                {
                    if (this.field[x, y] != 0)
                        return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Result of a nearest-room search. index is the position in rooms of the found room and
    /// fromRoomNumber is the roomNumber of the room searched from. distX, distY and distSum are the
    /// per-axis and Manhattan distances between their centres.
    /// </summary>
    public class DistRoom
    {
        public int distX;
        public int distY;
        public int distSum;
        public int fromRoomNumber;
        public int index;
        public DistRoom(int distanceX, int distanceY, int roomIndex)
        {
            distX = distanceX;
            distY = distanceY;
            distSum = 0;
            index = roomIndex;
        }
    }

    public Tilemap floorTiles;
    public Tilemap wallTiles;
    public GameObject teleportPrefab;

    /// <summary>
    /// Each tile array is indexed with Random.Range(0, Length), so it must hold at least one tile.
    /// </summary>
    public Tile[] floorTile;
    public Tile centerTile;
    public Tile[] wallTile;

    public Tile[] upperWall;
    public Tile[] bottomWall;
    public Tile[] rightWall;
    public Tile[] leftWall;

    public Tile outerLUWall;
    public Tile outerRUWall;
    public Tile outerLBWall;
    public Tile outerRBWall;

    public Tile innerLUWall;
    public Tile innerRUWall;
    public Tile innerLBWall;
    public Tile innerRBWall;

    /// <summary>
    /// The Range attributes only shape the Inspector sliders; they take float bounds on int fields
    /// and do not limit values set from code.
    /// </summary>
    [Range(100f, 400f)]
    public int fieldWidth;
    [Range(100f, 400f)]
    public int fieldHeight;

    [Range(10f, 50f)]
    public int roomsCount;
    [Range(100f, 500f)]
    public int arrangeAttempts;
    [Range(7f, 21f)]
    public int roomSizeMin;
    [Range(7f, 21f)]
    public int roomSizeMax;
    [Range(21f, 35f)]
    public int bossRoomSizeX;
    [Range(21f, 35f)]
    public int bossRoomSizeY;

    /// <summary>
    /// Step budget for the straight rays in ConnectNearestRoomsStraight.
    /// </summary>
    public int maxCorridorLength = 20;

    public Camera screenCamera;
    private Texture2D miniMapTexture;
    public Image miniMapImage;

    /// <summary>
    /// floor is the base grid every step edits; tempField is the scratch copy used by the flood
    /// fills, later resized to the doubled grid by FindFarthestRoom.
    /// </summary>
    DungeonField floor;
    DungeonField tempField;
    List<DungeonRoom> rooms;

    /// <summary>
    /// Doubled copy of floor, where each cell becomes a 2x2 block; the tile, wall and teleport code
    /// reads it.
    /// </summary>
    public DungeonField realFloor;
    public List<FinalDungeonRoom> realRooms;

    /// <summary>
    /// Tunnel cell code. Flood-fill colours start at corridorInt + 1, and the fills treat anything
    /// from 1 to corridorInt as not yet coloured, so room numbers must stay below it.
    /// </summary>
    const int corridorInt = 9999;  // should be more than count of rooms

    /// <summary>
    /// The order matters. Fill numbers must exist before regions are counted, RepaintAll must run
    /// before the grid is doubled, and the doubled data must exist before tiles are drawn. The
    /// minimap photographs the drawn tiles, and the farthest-room search feeds the portal
    /// placement.
    /// </summary>
    void Start()
    {
        ArrangeRooms();
        ConnectNearestRoomsStraight();
        FillRoomsWithCorridors();
        // More than one distinct fill number means some rooms cannot be reached from others;
        // UniteAllRegions then adds one tunnel per call.
        if (CountFillRegions().Count > 1)
        {
            UniteAllRegions();
            // Each ContinueUnite relabels all groups from scratch and adds one more tunnel; the
            // cap of 100 passes bounds the loop even if the count stops falling.
            for (int i = 0; i < 100; i++)
            {
                if (CountFillRegions().Count == 1) break;
                ContinueUnite();
            }
        }

        RepaintAll();
        MakeRealRooms();
        MakeRealDungeonFloor();
        MakeWalls();
        VisualizeDungeonFloor();
        MakeMiniMap();
        int farthestRoom = FindFarthestRoom();
        PlaceEntrancePortal(farthestRoom);        
    }

    /// <summary>
    /// Pressing M reruns the whole pipeline. ArrangeRooms builds new grids and a new room list, the
    /// tilemaps are cleared before redrawing, and MakeMiniMap destroys the previous texture and
    /// sprite.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.M))
        {
            Start();
        }        
    }

    /// <summary>
    /// Returns the distinct fill numbers of all rooms in first-seen order; its Count is the number
    /// of separate room groups.
    /// </summary>
    List<int> CountFillRegions()
    {
        List<int> fillNumbers = new List<int>();
        for (int i = 0; i < rooms.Count; i++)
        {
            if (!fillNumbers.Contains(rooms[i].fillNumber))
                fillNumbers.Add(rooms[i].fillNumber);
        }

        return fillNumbers;
    }

    /// <summary>
    /// Builds fresh grids and places the boss room first. It then places up to roomsCount - 1
    /// random rooms, each given arrangeAttempts tries; a room that never fits is dropped.
    /// </summary>
    public void ArrangeRooms()
    {
        floor = new DungeonField(fieldWidth, fieldHeight);
        tempField = new DungeonField(fieldWidth, fieldHeight);
        rooms = new List<DungeonRoom>();

        // first of all need to place boss room        
        DungeonRoom bossRoom = new DungeonRoom(bossRoomSizeX, bossRoomSizeY, 1, true);
        // The boss room gets a single attempt; if it does not fit it is not added, and number 1
        // then goes unused.
        if (floor.ArrangeRoom(bossRoom))
            rooms.Add(bossRoom);

        // roomNumber advances only on a successful placement, so placed rooms are numbered 2, 3, 4
        // and so on without gaps.
        int roomNumber = 2; // start from 2, cause first room is boss room
        for (int i = 0; i < roomsCount - 1; i++)  // roomsCount - 1 cause first room is boss room
        {            
            DungeonRoom room = new DungeonRoom(5, 5, roomNumber, false);
            room.MakeRandomRoom(roomSizeMin, roomSizeMax, roomNumber);
            for (int j = 0; j < arrangeAttempts; j++)
            {
                
                if (floor.ArrangeRoom(room))
                {
                    rooms.Add(room);
                    roomNumber++;
                    break;
                }                
            }
        }

    }

    /// <summary>
    /// Linear search from a room number to its position in rooms, or -1 when no placed room has
    /// that number.
    /// </summary>
    int FindRoomIndex(int roomNumber)
    {
        for (int i = 0; i < rooms.Count; i++)
        {
            if (rooms[i].roomNumber == roomNumber) return i;
        }

        return -1;
    }

    /// <summary>
    /// For each room, casts a straight ray from inside it toward lower y, then one toward lower x.
    /// When a ray enters another room, both rooms record the link and the hit room takes this
    /// room's fill number. The cells from the hit cell back to just before this room's centre are
    /// painted with that number, which turns them into floor.
    /// </summary>
    void ConnectNearestRoomsStraight()
    {
        Vector2Int rayCoord = Vector2Int.zero;        
        for (int i = 0; i < rooms.Count; i++)
        {
            // corridorLength is reset once per direction, not per attempt, so maxCorridorLength
            // caps the total steps of all attempts in that direction.
            int corridorLength = 0;

            // right to left:
            bool foundCorridor = false;
            // Up to 70 random columns are tried; the loop ends after the first attempt that
            // reaches another room.
            for (int j = 0; j < 70; j++)
            {
                // The offset is 0 to width/2 - 1 with a random sign, so the column stays inside
                // the room: width 9 gives centreX - 3 to centreX + 3.
                rayCoord.x = rooms[i].centerX + UnityEngine.Random.Range(0, rooms[i].width / 2) * (UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1);

                rayCoord.y = rooms[i].centerY - 1;
                // The ray stops once it reaches row 0, runs out of budget or stands on a tunnel
                // cell. It keeps going after hitting a room, so it can pass through it and link
                // rooms further on.
                while (rayCoord.y > 0 && corridorLength < maxCorridorLength && floor.field[rayCoord.x, rayCoord.y] != corridorInt)
                {
                    rayCoord.y--;
                    corridorLength++;                    

                    // Any cell that is not empty, not tunnel and not this room's own number counts
                    // as another room; a cell painted earlier with a fill number is read as that
                    // number.
                    if (floor.field[rayCoord.x, rayCoord.y] != 0 
                        && floor.field[rayCoord.x, rayCoord.y] != corridorInt
                        && floor.field[rayCoord.x, rayCoord.y] != rooms[i].roomNumber) // found room
                    {
                        int foundRoomIndex = FindRoomIndex(floor.field[rayCoord.x, rayCoord.y]);
                        if (foundRoomIndex > -1)
                        {
                            rooms[i].connectedRooms.Add(floor.field[rayCoord.x, rayCoord.y]);
                            rooms[foundRoomIndex].connectedRooms.Add(rooms[i].roomNumber);
                            // This copy is only a provisional grouping; FillRoomsWithCorridors
                            // recomputes every fill number from the grid afterwards.
                            rooms[foundRoomIndex].fillNumber = rooms[i].fillNumber;
                            foundCorridor = true;
                            // Paints from the hit cell up to the row just below this room's
                            // centre, overwriting the gap and the edge cells of both rooms with a
                            // nonzero value.
                            for (int k = rayCoord.y; k < rooms[i].centerY; k++)
                            {
                                floor.field[rayCoord.x, k] = rooms[i].fillNumber;
                            }                            
                        }

                    }

                }

                if (foundCorridor) 
                {
                    break;
                }
            }

            // top to bottom:
            foundCorridor = false;
            corridorLength = 0;
            // Same search along a row toward lower x, starting one column left of the centre at a
            // random row inside the room.
            for (int j = 0; j < 70; j++)
            {
                rayCoord.x = rooms[i].centerX - 1;
                rayCoord.y = rooms[i].centerY + UnityEngine.Random.Range(0, rooms[i].height / 2) * (UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1);

                while (rayCoord.x > 0 && corridorLength < maxCorridorLength && floor.field[rayCoord.x, rayCoord.y] != corridorInt)
                {
                    rayCoord.x--;
                    corridorLength++;                    

                    if (floor.field[rayCoord.x, rayCoord.y] != 0 
                        && floor.field[rayCoord.x, rayCoord.y] != corridorInt
                        && floor.field[rayCoord.x, rayCoord.y] != rooms[i].roomNumber) // found room
                    {
                        int foundRoomIndex = FindRoomIndex(floor.field[rayCoord.x, rayCoord.y]);
                        if (foundRoomIndex > -1)
                        {
                            rooms[i].connectedRooms.Add(floor.field[rayCoord.x, rayCoord.y]);
                            rooms[foundRoomIndex].connectedRooms.Add(rooms[i].roomNumber);
                            rooms[foundRoomIndex].fillNumber = rooms[i].fillNumber;
                            foundCorridor = true;
                            for (int k = rayCoord.x; k < rooms[i].centerX; k++)
                            {
                                floor.field[k, rayCoord.y] = rooms[i].fillNumber;
                            }
                        }

                    }

                }

                if (foundCorridor) 
                {
                    break;
                }

            }
        }

    }

    /// <summary>
    /// Breadth-first flood fill on tempField from the start cell, recolouring every 4-connected
    /// cell whose value is 1 to corridorInt. With a colour above corridorInt, recoloured cells no
    /// longer qualify, so each cell is queued once.
    /// </summary>
    Vector2Int FillTempFieldWithColor(int startX, int startY, int color)
    {
        List<Vector2Int> tilesToCheck = new List<Vector2Int>();

        tempField.field[startX, startY] = color;
        Vector2Int tile = new Vector2Int(startX, startY);
        tilesToCheck.Add(tile);

        while (tilesToCheck.Count > 0)
        {
            tile = tilesToCheck[0];
            tilesToCheck.RemoveAt(0);

            Vector2Int neighbourTile = new Vector2Int(tile.x - 1, tile.y);
            // The low-side tests are > 0, so column 0 and row 0 are never entered; the high-side
            // tests stop at width and height.
            if (neighbourTile.x > 0 && tempField.field[neighbourTile.x, neighbourTile.y] > 0 && tempField.field[neighbourTile.x, neighbourTile.y] < corridorInt + 1)
            {
                tempField.field[neighbourTile.x, neighbourTile.y] = color;
                tilesToCheck.Add(neighbourTile);
            }

            neighbourTile = new Vector2Int(tile.x + 1, tile.y);
            if (neighbourTile.x < tempField.width && tempField.field[neighbourTile.x, neighbourTile.y] > 0 && tempField.field[neighbourTile.x, neighbourTile.y] < corridorInt + 1)
            {
                tempField.field[neighbourTile.x, neighbourTile.y] = color;
                tilesToCheck.Add(neighbourTile);
            }

            neighbourTile = new Vector2Int(tile.x, tile.y - 1);
            if (neighbourTile.y > 0 && tempField.field[neighbourTile.x, neighbourTile.y] > 0 && tempField.field[neighbourTile.x, neighbourTile.y] < corridorInt + 1)
            {
                tempField.field[neighbourTile.x, neighbourTile.y] = color;
                tilesToCheck.Add(neighbourTile);
            }

            neighbourTile = new Vector2Int(tile.x, tile.y + 1);
            if (neighbourTile.y < tempField.height && tempField.field[neighbourTile.x, neighbourTile.y] > 0 && tempField.field[neighbourTile.x, neighbourTile.y] < corridorInt + 1)
            {
                tempField.field[neighbourTile.x, neighbourTile.y] = color;
                tilesToCheck.Add(neighbourTile);
            }
        }

        // Tiles leave the queue in breadth-first order, so the last one lies at the greatest step
        // distance from the start; FindFarthestRoom relies on this.
        return tile;
    }

    /// <summary>
    /// Starting from the given cell, sets every 4-connected positive cell not already equal to
    /// color to that colour, then copies the result back into floor. Cells already holding color
    /// act as a boundary, so the fill stops where it meets the group it is merged into.
    /// </summary>
    void FloodFillRooms(int startX, int startY, int color)
    {
        tempField.CopyFrom(floor);

        List<Vector2Int> tilesToCheck = new List<Vector2Int>();

        tempField.field[startX, startY] = color;
        Vector2Int tile = new Vector2Int(startX, startY);
        tilesToCheck.Add(tile);        

        while (tilesToCheck.Count > 0)
        {
            tile = tilesToCheck[0];
            tilesToCheck.RemoveAt(0);            

            Vector2Int neighbourTile = new Vector2Int(tile.x - 1, tile.y);
            if (neighbourTile.x > 0 && 
                tempField.field[neighbourTile.x, neighbourTile.y] > 0 && 
                tempField.field[neighbourTile.x, neighbourTile.y] != color)
            {
                tempField.field[neighbourTile.x, neighbourTile.y] = color;
                tilesToCheck.Add(neighbourTile);
            }

            neighbourTile = new Vector2Int(tile.x + 1, tile.y);
            if (neighbourTile.x < tempField.width && 
                tempField.field[neighbourTile.x, neighbourTile.y] > 0 &&
                tempField.field[neighbourTile.x, neighbourTile.y] != color)
            {
                tempField.field[neighbourTile.x, neighbourTile.y] = color;
                tilesToCheck.Add(neighbourTile);
            }

            neighbourTile = new Vector2Int(tile.x, tile.y - 1);
            if (neighbourTile.y > 0 && 
                tempField.field[neighbourTile.x, neighbourTile.y] > 0 &&
                tempField.field[neighbourTile.x, neighbourTile.y] != color)
            {
                tempField.field[neighbourTile.x, neighbourTile.y] = color;
                tilesToCheck.Add(neighbourTile);
            }

            neighbourTile = new Vector2Int(tile.x, tile.y + 1);
            if (neighbourTile.y < tempField.height && 
                tempField.field[neighbourTile.x, neighbourTile.y] > 0 &&
                tempField.field[neighbourTile.x, neighbourTile.y] != color)
            {
                tempField.field[neighbourTile.x, neighbourTile.y] = color;
                tilesToCheck.Add(neighbourTile);
            }
        }

        floor.CopyFrom(tempField);
    }

    /// <summary>
    /// Gives each connected group of floor cells its own colour, counting up from corridorInt + 1,
    /// and sets each room's fillNumber to the colour at its centre. Example: if rooms 0 and 2 touch
    /// through a ray corridor and room 1 stands alone, rooms 0 and 2 get 10000 and room 1 gets
    /// 10001.
    /// </summary>
    void FillRoomsWithCorridors()
    {
        tempField.CopyFrom(floor);

        int uniqueColor = corridorInt + 1;

        for (int i = 0; i < rooms.Count; i++)
        {
            // A centre still at or below corridorInt was not reached by an earlier fill in this
            // pass, so it starts a new group.
            if (tempField.field[rooms[i].centerX, rooms[i].centerY] < corridorInt + 1)
            {
                FillTempFieldWithColor(rooms[i].centerX, rooms[i].centerY, uniqueColor);
                rooms[i].fillNumber = uniqueColor;
                uniqueColor++;
            }
            else
            {
                rooms[i].fillNumber = tempField.field[rooms[i].centerX, rooms[i].centerY];
            }
        }

        floor.CopyFrom(tempField);
    }

    /// <summary>
    /// Returns the room closest to the given one by Manhattan distance between centres, among rooms
    /// with a different fill number. The strict &lt; keeps the earlier room on ties, and if none
    /// qualifies, index stays -1.
    /// </summary>
    public DistRoom FindNearestRoomIndex(DungeonRoom room)
    {
        // The sentinel distances add up to 199998, more than any centre distance on grids of the
        // configured sizes.
        DistRoom distances = new DistRoom(99999, 99999, -1);

        for (int i = 0; i < rooms.Count; i++)
        {
            if (room != rooms[i] 
                && room.fillNumber != rooms[i].fillNumber 
                && Mathf.Abs(rooms[i].centerX - room.centerX) + Mathf.Abs(rooms[i].centerY - room.centerY) < distances.distX + distances.distY)
            {
                distances.index = i;
                distances.distX = Mathf.Abs(rooms[i].centerX - room.centerX);
                distances.distY = Mathf.Abs(rooms[i].centerY - room.centerY);
                distances.distSum = Mathf.Abs(rooms[i].centerX - room.centerX) + Mathf.Abs(rooms[i].centerY - room.centerY);
                distances.fromRoomNumber = room.roomNumber;
            }
        }

        return distances;
    }

    /// <summary>
    /// Adds one tunnel per call. Rooms are grouped by fill number and the smallest group is chosen.
    /// Each of its rooms finds its nearest room in another group, and the closest pair is linked
    /// and recoloured into the other group.
    /// </summary>
    void UniteAllRegions()
    {
        List<int> regions = CountFillRegions();
        if (regions.Count > 1)
        {
            List<List<DungeonRoom>> regionRoomsLists = new List<List<DungeonRoom>>();

            for (int i = 0; i < regions.Count; i++)
            {
                List<DungeonRoom> newRegionRooms = new List<DungeonRoom>();
                for (int j = 0; j < rooms.Count; j++)
                {
                    if (rooms[j].fillNumber == regions[i])
                        newRegionRooms.Add(rooms[j]);
                }
                if (newRegionRooms.Count > 0)
                    regionRoomsLists.Add(newRegionRooms);
            }

            // Sorting by size puts a smallest group first; List.Sort is not stable, so ties come
            // out in no fixed order.
            regionRoomsLists.Sort(delegate (List<DungeonRoom> x, List<DungeonRoom> y)
            {
                return x.Count.CompareTo(y.Count);
            });

            List<DistRoom> roomDistances = new List<DistRoom>();

            // With more than one group, every room here has a room in another group, so none of
            // these searches returns index -1.
            for (int i = 0; i < regionRoomsLists[0].Count; i++) // for rooms in smaller region
            {
                DistRoom closestRoomDist = FindNearestRoomIndex(regionRoomsLists[0][i]);
                roomDistances.Add(closestRoomDist);
            }
            roomDistances.Sort(delegate (DistRoom x, DistRoom y)
            {
                return x.distSum.CompareTo(y.distSum);
            });

            // index1 is the room in the small group, and index2 is its nearest room outside it.
            int index1 = FindRoomIndex(roomDistances[0].fromRoomNumber);
            int index2 = roomDistances[0].index;
            MakeTunnelFromRoomToRoom(index1, index2);
            // Recolours the tunnel and the small group on the grid with the other group's colour;
            // the loop below does the same for the rooms' fillNumber values.
            FloodFillRooms(rooms[index1].centerX, rooms[index1].centerY, rooms[index2].fillNumber);
            int smallerRegionFill = rooms[index1].fillNumber;
            for (int i = 0; i < rooms.Count; i++)
            {
                if (rooms[i].fillNumber == smallerRegionFill)
                {
                    rooms[i].fillNumber = rooms[index2].fillNumber;
                }
            }
        }
    }

    /// <summary>
    /// Carves an L-shaped tunnel of corridorInt cells, first along index1's centre row to index2's
    /// centre column, then along that column to index2's centre row. Example: from (10, 20) to (14,
    /// 25) it writes x 10..13 on row 20, then y 20..24 on column 14; index2's centre cell keeps its
    /// value.
    /// </summary>
    void MakeTunnelFromRoomToRoom(int index1, int index2)
    {
        Vector2Int dir = Vector2Int.zero;
        if (rooms[index1].centerX == rooms[index2].centerX)
            dir.x = 0;
        if (rooms[index1].centerX > rooms[index2].centerX)
            dir.x = -1;
        if (rooms[index1].centerX < rooms[index2].centerX)
            dir.x = 1;
        if (rooms[index1].centerY == rooms[index2].centerY)
            dir.y = 0;
        if (rooms[index1].centerY > rooms[index2].centerY)
            dir.y = -1;
        if (rooms[index1].centerY < rooms[index2].centerY)
            dir.y = 1;

        Vector2Int currentTile = Vector2Int.zero;
        currentTile.x = rooms[index1].centerX;
        currentTile.y = rooms[index1].centerY;

        // dir.x is 0 only when the centres share a column, and then this loop does not run.
        while (currentTile.x != rooms[index2].centerX)
        {
            floor.field[currentTile.x, currentTile.y] = corridorInt;
            currentTile.x += dir.x;            
        }

        while (currentTile.y != rooms[index2].centerY)
        {
            floor.field[currentTile.x, currentTile.y] = corridorInt;
            currentTile.y += dir.y;
        }
    }

    /// <summary>
    /// Sets every nonzero cell to one common value below corridorInt.
    /// </summary>
    void PaintFloorWith5000()
    {
        for (int y = 0; y < floor.height; y++)
        {
            for (int x = 0; x < floor.width; x++)
            {
                if (floor.field[x, y] != 0)
                {
                    floor.field[x, y] = 5000;
                }
            }
        }        
    }

    /// <summary>
    /// Relabels groups from scratch before the next tunnel. Colours restart at corridorInt + 1,
    /// which earlier passes already used, so all floor is first flattened to 5000 to make every
    /// centre read as not yet coloured.
    /// </summary>
    void ContinueUnite()
    {
        PaintFloorWith5000();

        int uniqueColor = corridorInt + 1;

        for (int i = 0; i < rooms.Count; i++)
        {
            if (floor.field[rooms[i].centerX, rooms[i].centerY] < corridorInt + 1)
            {
                FloodFillRooms(rooms[i].centerX, rooms[i].centerY, uniqueColor);
                rooms[i].fillNumber = uniqueColor;
                uniqueColor++;
            }
            else
            {
                rooms[i].fillNumber = floor.field[rooms[i].centerX, rooms[i].centerY];
            }
        }
        // The returned list is not used here; UniteAllRegions counts again itself.
        CountFillRegions();
        UniteAllRegions();
    }

    /// <summary>
    /// Drops all fill labels: every nonzero cell becomes corridor, then room rectangles are
    /// rewritten with room numbers.
    /// </summary>
    void RepaintAll()
    {        
        for (int y = 0; y < floor.height; y++)
        {
            for (int x = 0; x < floor.width; x++)
            {
                if (floor.field[x, y] != 0) floor.field[x, y] = corridorInt;
            }
        }

        // Room rectangles are written last, so room cells hold roomNumber even where rays or
        // tunnels crossed them, and only cells outside rooms keep corridorInt.
        for (int i = 0; i < rooms.Count; i++)
        {
            for (int y = rooms[i].cornerY; y < rooms[i].cornerY + rooms[i].height; y++)
            {
                for (int x = rooms[i].cornerX; x < rooms[i].cornerX + rooms[i].width; x++)
                {
                    floor.field[x, y] = rooms[i].roomNumber;
                }
            }
        }
    }

    /// <summary>
    /// Scales each room by two to match the doubled grid; index i in realRooms matches index i in
    /// rooms.
    /// </summary>
    void MakeRealRooms()
    {
        realRooms = new List<FinalDungeonRoom>();
        for (int i = 0; i < rooms.Count; i++)
        {
            FinalDungeonRoom finalRoom = new FinalDungeonRoom();
            // Base cell cx covers doubled cells 2cx and 2cx + 1, so the scaled centre is the lower
            // one: centre 14 becomes 28, within cells 28..29.
            finalRoom.centerX = rooms[i].centerX * 2;
            finalRoom.centerY = rooms[i].centerY * 2;
            finalRoom.height = rooms[i].height * 2;
            finalRoom.width = rooms[i].width * 2;
            finalRoom.roomNumber = rooms[i].roomNumber;
            realRooms.Add(finalRoom);
        }
    }

    /// <summary>
    /// Each base cell becomes a 2x2 block with the same value: base (3, 5) fills doubled (6, 10),
    /// (7, 10), (6, 11) and (7, 11).
    /// </summary>
    void MakeRealDungeonFloor()
    {
        realFloor = new DungeonField(floor.width * 2, floor.height * 2);
        for (int y = 0; y < floor.height; y++)
        {
            for (int x = 0; x < floor.width; x++)
            {
                realFloor.field[x * 2, y * 2] = floor.field[x, y];
                realFloor.field[x * 2 + 1, y * 2] = floor.field[x, y];
                realFloor.field[x * 2, y * 2 + 1] = floor.field[x, y];
                realFloor.field[x * 2 + 1, y * 2 + 1] = floor.field[x, y];
            }
        }
    }

    /// <summary>
    /// Puts wall tiles on empty cells next to floor in the doubled grid. The neighbour reads have
    /// no bounds checks and depend on floor staying away from the grid edges.
    /// </summary>
    private void MakeWalls()
    {
        // Only the area covered by realFloor is cleared, so realFloor must already be built.
        ClearTiles(wallTiles);

        for (int y = 0; y < realFloor.height; y++)
        {
            for (int x = 0; x < realFloor.width; x++)
            {
                if (realFloor.field[x, y] != 0)  // if not empty
                {
                    // Side walls: an empty cell above floor gets a bottomWall tile, one below gets
                    // upperWall, one to the left gets rightWall, and one to the right gets
                    // leftWall. The HasTile checks keep the first side tile set on a cell, in a
                    // scan that runs row by row upward and left to right.
                    if (realFloor.field[x, y + 1] == 0 && !wallTiles.HasTile(new Vector3Int(x, y + 1, 0)))
                    {
                        wallTiles.SetTile(new Vector3Int(x, y + 1, 0), bottomWall[UnityEngine.Random.Range(0, bottomWall.Length)]);
                    }

                    if (realFloor.field[x, y - 1] == 0 && !wallTiles.HasTile(new Vector3Int(x, y - 1, 0)))
                    {
                        wallTiles.SetTile(new Vector3Int(x, y - 1, 0), upperWall[UnityEngine.Random.Range(0, upperWall.Length)]);
                    }

                    if (realFloor.field[x - 1, y] == 0 && !wallTiles.HasTile(new Vector3Int(x - 1, y, 0)))
                    {
                        wallTiles.SetTile(new Vector3Int(x - 1, y, 0), rightWall[UnityEngine.Random.Range(0, rightWall.Length)]);
                    }

                    if (realFloor.field[x + 1, y] == 0 && !wallTiles.HasTile(new Vector3Int(x + 1, y, 0)))
                    {
                        wallTiles.SetTile(new Vector3Int(x + 1, y, 0), leftWall[UnityEngine.Random.Range(0, leftWall.Length)]);
                    }

                    // corner tiles
                    if (realFloor.field[x - 1, y - 1] == 0) // left - down
                    {
                        // An empty diagonal gets an outer corner when both cells between it and
                        // this floor cell are empty, an inner corner when both are floor, and
                        // nothing when they differ. Corner tiles are set without a HasTile check,
                        // so they replace a side tile already there, while later side tiles skip
                        // that cell.
                        if (realFloor.field[x, y - 1] == 0 && realFloor.field[x - 1, y] == 0)
                        {
                            // outer corner
                            wallTiles.SetTile(new Vector3Int(x - 1, y - 1, 0), outerLBWall);
                        }
                        else if (realFloor.field[x, y - 1] != 0 && realFloor.field[x - 1, y] != 0)
                        {
                            // inner corner
                            wallTiles.SetTile(new Vector3Int(x - 1, y - 1, 0), innerLBWall);
                        }
                    }

                    if (realFloor.field[x + 1, y - 1] == 0) // right - down
                    {
                        if (realFloor.field[x, y - 1] == 0 && realFloor.field[x + 1, y] == 0)
                        {
                            // outer corner
                            wallTiles.SetTile(new Vector3Int(x + 1, y - 1, 0), outerRBWall);
                        }
                        else if (realFloor.field[x, y - 1] != 0 && realFloor.field[x + 1, y] != 0)
                        {
                            // inner corner
                            wallTiles.SetTile(new Vector3Int(x + 1, y - 1, 0), innerRBWall);
                        }
                    }

                    if (realFloor.field[x - 1, y + 1] == 0) // left - up
                    {
                        if (realFloor.field[x, y + 1] == 0 && realFloor.field[x - 1, y] == 0)
                        {
                            // outer corner
                            wallTiles.SetTile(new Vector3Int(x - 1, y + 1, 0), outerLUWall);
                        }
                        else if (realFloor.field[x, y + 1] != 0 && realFloor.field[x - 1, y] != 0)
                        {
                            // inner corner
                            wallTiles.SetTile(new Vector3Int(x - 1, y + 1, 0), innerLUWall);
                        }
                    }

                    if (realFloor.field[x + 1, y + 1] == 0) // right - up
                    {
                        if (realFloor.field[x, y + 1] == 0 && realFloor.field[x + 1, y] == 0)
                        {
                            // outer corner
                            wallTiles.SetTile(new Vector3Int(x + 1, y + 1, 0), outerRUWall);
                        }
                        else if (realFloor.field[x, y + 1] != 0 && realFloor.field[x + 1, y] != 0)
                        {
                            // inner corner
                            wallTiles.SetTile(new Vector3Int(x + 1, y + 1, 0), innerRUWall);
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Clears the area of the doubled grid from the origin.
    /// </summary>
    void ClearTiles(Tilemap tileMap)
    {
        // Cells are emptied only where a tile exists; SetTile with null removes it.
        var tempPos = Vector3Int.zero;
        for (int y = 0; y < realFloor.height; y++)
        {
            for (int x = 0; x < realFloor.width; x++)
            {
                tempPos.x = x;
                tempPos.y = y;
                if (tileMap.HasTile(tempPos))
                    tileMap.SetTile(tempPos, null);
            }
        }
    }

    /// <summary>
    /// Draws every nonzero doubled cell as floor with a random variant, then marks tunnel cells and
    /// each room's centre cell with centerTile.
    /// </summary>
    public void VisualizeDungeonFloor()
    {
        ClearTiles(floorTiles);

        Vector3Int tilePosition = Vector3Int.zero;

        for (int y = 0; y < realFloor.height; y++)
        {
            for (int x = 0; x < realFloor.width; x++)
            {
                if (realFloor.field[x, y] != 0)
                {                    
                    tilePosition.x = x;
                    tilePosition.y = y;

                    floorTiles.SetTile(tilePosition, floorTile[UnityEngine.Random.Range(0, floorTile.Length)]);
                    // Tunnel cells get centerTile in place of the random tile just set; after
                    // RepaintAll, only cells outside rooms hold corridorInt.
                    if (realFloor.field[x, y] == corridorInt) floorTiles.SetTile(tilePosition, centerTile);
                }
            }
        }

        for (int i = 0; i < realRooms.Count; i++)
        {
            tilePosition.x = realRooms[i].centerX;
            tilePosition.y = realRooms[i].centerY;
            floorTiles.SetTile(tilePosition, centerTile);
        }

    }

    /// <summary>
    /// Renders screenCamera once into a 2048x2048 render texture and copies it into a Texture2D.
    /// The result is saved as map.png under DataHolder.savesPath and shown as the minimap sprite.
    /// </summary>
    public void MakeMiniMap()
    {
        int resolution = 2048;

        // The camera is active only for this render and is switched off again afterwards.
        screenCamera.gameObject.SetActive(true);

        RenderTexture rt = new RenderTexture(resolution, resolution, 24);
        screenCamera.targetTexture = rt;
        screenCamera.Render();
        // ReadPixels reads from RenderTexture.active, so the render target is made active first
        // and reset afterwards.
        RenderTexture.active = rt;
        // On regeneration, the previous sprite and texture are destroyed before being replaced.
        if (miniMapTexture != null)
        {
            Destroy(miniMapImage.sprite);
            Destroy(miniMapTexture);
        }
        miniMapTexture = new Texture2D(resolution, resolution, TextureFormat.RGB24, false);
        miniMapTexture.ReadPixels(new Rect(0, 0, resolution, resolution), 0, 0);
        RenderTexture.active = null;
        screenCamera.targetTexture = null;
        Destroy(rt);

        screenCamera.gameObject.SetActive(false);

        // EncodeToPNG reads the pixels ReadPixels just wrote; Apply afterwards uploads them to the
        // GPU so the sprite shows them.
        byte[] newRoomTex = miniMapTexture.EncodeToPNG();
        Directory.CreateDirectory(DataHolder.savesPath);
        File.WriteAllBytes(DataHolder.savesPath + "/map.png", newRoomTex);        

        miniMapTexture.Apply();
        
        miniMapImage.sprite = Sprite.Create(miniMapTexture, new Rect(0, 0, resolution, resolution), new Vector2(0.5f, 0.5f));
        miniMapImage.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Returns the realRooms index (not the roomNumber) of a room whose box around its centre
    /// contains pos, or -1.
    /// </summary>
    int FindRealRoomFromPos(Vector2Int pos)
    {
        int roomNumber = -1;
        for (int i = 0; i < realRooms.Count; i++)
        {
            // The box spans the centre plus or minus half the size, inclusive: centreX 28 with
            // width 18 gives x 19 through 37.
            if (pos.x >= realRooms[i].centerX - realRooms[i].width / 2 &&
                pos.x <= realRooms[i].centerX + realRooms[i].width / 2 &&
                pos.y >= realRooms[i].centerY - realRooms[i].height / 2 &&
                pos.y <= realRooms[i].centerY + realRooms[i].height / 2)
            {
                roomNumber = i;
            }
        }
        return roomNumber;
    }

    /// <summary>
    /// Finds the room farthest by walking distance from realRooms[0]. A breadth-first fill runs
    /// from its centre over the doubled grid, and the last cell reached is mapped back to a room.
    /// When that cell lies outside every room box, a random index is used instead.
    /// </summary>
    int FindFarthestRoom()
    {
        // tempField is reallocated to the doubled size here, which FillTempFieldWithColor needs
        // for its bounds.
        tempField.CopyFrom(realFloor);

        // 99999 is above corridorInt, so coloured cells are not revisited; realRooms[0] is the
        // boss room whenever it was placed.
        Vector2Int farTileCoords = FillTempFieldWithColor(realRooms[0].centerX, realRooms[0].centerY, 99999);
        Debug.Log("far tile coords: " + farTileCoords);
        int farthestRoomNumber = FindRealRoomFromPos(farTileCoords);

        if (farthestRoomNumber >= 0)
        {
            Debug.Log("Farthest room: " + farthestRoomNumber);
        }
        else
        {
            Debug.Log("Farthest room number NOT FOUND");
        }

        if (farthestRoomNumber < 0)
        {
            // Random.Range excludes the upper bound and starts at 1, so index 0 is never picked.
            farthestRoomNumber = UnityEngine.Random.Range(1, realRooms.Count);
        }
        
        return farthestRoomNumber;

    }

    /// <summary>
    /// Picks the teleport by GameObject name; returns null if none carries the entrance name.
    /// </summary>
    Teleport FindDungeonEntranceTeleport(Teleport[] teleports)
    {
        for (int i = 0; i < teleports.Length; i++)
        {
            if (teleports[i].gameObject.name == "TeleportDungeonEntrance") return teleports[i];
        }
        return null;
    }

    /// <summary>
    /// Makes sure exactly two Teleport objects exist, links them to each other, and moves
    /// the dungeon entrance teleport one cell to the right of the chosen room's centre. With any other count,
    /// nothing is linked or moved.
    /// </summary>
    void PlaceEntrancePortal(int farthestRoomNumber)
    {
        Teleport[] teleports = FindObjectsOfType<Teleport>();
        if (teleports.Length < 2)
        {
            // With fewer than two teleports, one prefab instance is added and given the entrance
            // name so FindDungeonEntranceTeleport finds it; the array is fetched again to include
            // it.
            GameObject teleport = Instantiate(teleportPrefab);
            teleport.name = "TeleportDungeonEntrance";
            teleports = FindObjectsOfType<Teleport>();
        }
        Debug.Log("Number of teleports: " + teleports.Length);
        if (teleports.Length == 2)
        {
            teleports[0].secondTeleport = teleports[1];
            teleports[1].secondTeleport = teleports[0];

            Teleport dungeonStartTeleport = FindDungeonEntranceTeleport(teleports);

            if (dungeonStartTeleport != null)
            {
                // CellToWorld gives the world position in floorTiles of the doubled-grid cell one
                // to the right of the room centre.
                dungeonStartTeleport.transform.position = floorTiles.CellToWorld(new Vector3Int(realRooms[farthestRoomNumber].centerX + 1, realRooms[farthestRoomNumber].centerY, 0));
                Debug.Log("Everything fine with teleports");
            }
            else
            {
                Debug.Log("Dungeon Entrance Teleport gameobject not found");
            }
        }
    }
}
