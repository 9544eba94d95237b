/// <summary>
/// Plain data holder for a saved game: the level name, money and three objective flags, and the
/// position, size, ammo, fuel and per-turn status of each side's units.
/// </summary>
public class ManagerData {
    public class Units {
        public string name;
        public int x;
        public int y;
        public float unitSize;
        public int ammo;
        public int fuel;
        public bool isDoneAttackingThisTurn = false;
        public int movementLeft;
    }

    public struct MapInfo {
        public string levelName;
        public float money;

        public bool Obj0;
        public bool Obj1;
        public bool Obj2;
    }

    public struct UnitsInfo {
        public Units[] germanUnits;
        public Units[] russianUnits;
    }

    public MapInfo mapInfo;
    public UnitsInfo unitsInfo;
}
