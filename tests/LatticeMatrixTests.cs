/*
 * Checks LatticeMatrix directly, with no scene: neighbour lookups, row and column spans around
 * null cells, and growing and shrinking the grid. Cells prints the lattices as "x,y" in list
 * order, so the tests also assert the order of the neighbours.
 */
using System.Collections.Generic;
using Xunit;

public class LatticeMatrixTests
{
    static string Cells(List<Lattice> lattices)
    {
        List<string> cells = new List<string>();
        foreach (Lattice lattice in lattices) cells.Add(lattice.x + "," + lattice.y);
        return string.Join(" ", cells);
    }

    [Fact]
    public void NeighboursAreTheCellsThatExistFourOrEight()
    {
        LatticeMatrix matrix = new LatticeMatrix();
        matrix.CreateLattices(3, 3);

        // Four-way neighbours come as up, down, left and right, with up at y + 1; the corner (0,0)
        // has only three of its eight neighbours.
        Assert.Equal("1,2 1,0 0,1 2,1", Cells(matrix.GetSideLattice(1, 1, true)));
        Assert.Equal(8, matrix.GetSideLattice(1, 1, false).Count);
        Assert.Equal("0,1 1,0 1,1", Cells(matrix.GetSideLattice(0, 0, false)));
        Assert.Same(matrix.GetLattice(1, 2), matrix.GetLattice(matrix.GetLattice(1, 1), LatticeMatrixDirection.Up));
        Assert.Null(matrix.GetLattice(0, 0, LatticeMatrixDirection.Left));
        Assert.Null(matrix.GetLattice(null, LatticeMatrixDirection.Down));
    }

    [Fact]
    public void RowAndColumnLengthsSpanTheRealCells()
    {
        LatticeMatrix matrix = new LatticeMatrix();
        matrix.CreateLattices(5, 5);
        matrix.GetLattice(0, 2).isNull = true;
        matrix.GetLattice(4, 2).isNull = true;
        matrix.GetLattice(3, 4).isNull = true;

        LatticeMatrix.LatticeMatrixLength row = matrix.GetMatrixWidth(2);
        LatticeMatrix.LatticeMatrixLength column = matrix.GetMatrixHeight(3);
        // Length is one past the last real cell. Row 2 has real cells 1 to 3, so its length is 4;
        // column 3 has real cells 0 to 3, so its length is also 4.
        Assert.Equal(new[] { 1, 4 }, new[] { row.startPos, row.length });
        Assert.Equal(new[] { 0, 4 }, new[] { column.startPos, column.length });
    }

    [Fact]
    public void ResizingKeepsTheLatticesAlreadyThere()
    {
        LatticeMatrix matrix = new LatticeMatrix();
        matrix.CreateLattices(2, 2);
        Lattice kept = matrix.GetLattice(1, 1);

        matrix.AddXLattices();
        Assert.Same(kept, matrix.GetLattice(1, 1));
        Assert.Equal("2,1", Cells(new List<Lattice> { matrix.GetLattice(2, 1) }));

        // Dropping a row from the 3 by 2 grid leaves 3 by 1, so 3 lattices, and row 1 is gone.
        matrix.RemoveYLattices();
        Assert.Equal(new[] { 3, 1, 3 }, new[] { matrix.xCount, matrix.yCount, matrix.latticeCount });
        Assert.Null(matrix.GetLattice(1, 1));
    }
}
