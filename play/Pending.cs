public static partial class Scenes
{
    private static void FinalStage() { }
    private static void Prototype() { }
}
