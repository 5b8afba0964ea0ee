/// <summary>
/// Where S8CharPositioner places a character in Scene8: behind the birdhouse or behind the truck.
/// </summary>
public enum PositionKey {
	BehindBirdhouse,
	BehindTruck
}
