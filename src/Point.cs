/// <summary>
/// A cell of an integer grid.
/// </summary>
public struct Point {
  public int x;
  public int y;

  public Point(int x, int y) {
    this.x = x;
    this.y = y;
  }
}
