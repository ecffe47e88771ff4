namespace JalvoTra.Core
{
    /// <summary>
    /// The physics object types of the fish tank. They are the PhysicsIDS values the tank's objects
    /// carry: its fish are made with PhysicsIDS.Fish and its food with type 7 (PhysicsIDS.Food).
    /// FishTankXBonus is the last type and sizes the tank's collision matrix.
    /// </summary>
    public enum ObjectTypeID
    {
        FishTankFish = PhysicsIDS.Fish,
        FishTankFood = PhysicsIDS.Food,
        FishTankXBonus = PhysicsIDS.Count
    }
}
