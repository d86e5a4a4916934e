/// <summary>
/// Rooms joined by corridors: the room generator of Generation, then creatures, altar,
/// containers and decorations placed room by room.
/// </summary>
public class GenerateCatacombs : Generation
{
    public void Generate()
    {
        Init();
        GenerateWalls();
        BuildOtherForRooms();
    }
}
