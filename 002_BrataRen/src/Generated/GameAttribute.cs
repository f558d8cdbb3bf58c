// The game's GameAttribute, which marks the components of the game pool.
public class GameAttribute : System.Attribute {
}
