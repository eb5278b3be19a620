/*
 * Holds one enum of four gizmo shapes: a sphere or a cube, each either wire or solid.
 */
namespace ExitGames.Client.GUI
{
    public enum GizmoType
    {
        WireSphere,
        Sphere,
        WireCube,
        Cube
    }
}
