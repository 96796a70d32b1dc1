using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// A grid of lattices, xCount wide and yCount high, kept row by row in one list. A cell may hold
/// null (GetComposeMatrix copies cells from off the board). Resizing keeps the lattices already
/// there.
/// </summary>
[Serializable]
public class LatticeMatrix
{
    /// <summary>
    /// The real (not isNull) cells of one row or column: startPos is the first one's index and
    /// length is one past the last one's.
    /// </summary>
    public class LatticeMatrixLength
    {
        public int startPos;
        public int length;
    }

    [SerializeField]
    private int _xCount;
    [SerializeField]
    private int _yCount;
    [SerializeField]
    private List<Lattice> lattices = new List<Lattice>();

    public int xCount
    {
        get
        {
            return _xCount;
        }
    }

    public int yCount
    {
        get
        {
            return _yCount;
        }
    }

    public int latticeCount
    {
        get
        {
            return lattices.Count;
        }
    }

    public void CreateLattices(int x, int y)
    {
        _xCount = 0;
        _yCount = 0;
        lattices.Clear();
        Resize(x, y);
    }

    public void AddXLattices()
    {
        Resize(_xCount + 1, _yCount);
    }

    public void RemoveXLattices()
    {
        Resize(_xCount - 1, _yCount);
    }

    public void AddYLattices()
    {
        Resize(_xCount, _yCount + 1);
    }

    public void RemoveYLattices()
    {
        Resize(_xCount, _yCount - 1);
    }

    /// <summary>
    /// Cells inside both the old and the new size keep their lattice; new cells get a new lattice
    /// with its x and y set.
    /// </summary>
    void Resize(int newXCount, int newYCount)
    {
        newXCount = Mathf.Max(newXCount, 0);
        newYCount = Mathf.Max(newYCount, 0);
        List<Lattice> newLattices = new List<Lattice>();
        for (int y = 0; y < newYCount; y++)
        {
            for (int x = 0; x < newXCount; x++)
            {
                Lattice keepLattice = null;
                if (x < _xCount && y < _yCount)
                {
                    keepLattice = lattices[y * _xCount + x];
                }
                else
                {
                    keepLattice = new Lattice();
                    keepLattice.SetXY(x, y);
                }
                newLattices.Add(keepLattice);
            }
        }
        lattices = newLattices;
        _xCount = newXCount;
        _yCount = newYCount;
    }

    /// <summary>
    /// Off the matrix gives null.
    /// </summary>
    public Lattice GetLattice(int x, int y)
    {
        if (x < 0 || y < 0 || x >= _xCount || y >= _yCount)
        {
            return null;
        }
        return lattices[y * _xCount + x];
    }

    public Lattice GetLattice(int x, int y, LatticeMatrixDirection dir)
    {
        switch (dir)
        {
            case LatticeMatrixDirection.Up:
                return GetLattice(x, y + 1);
            case LatticeMatrixDirection.Down:
                return GetLattice(x, y - 1);
            case LatticeMatrixDirection.Left:
                return GetLattice(x - 1, y);
            case LatticeMatrixDirection.Right:
                return GetLattice(x + 1, y);
        }
        return null;
    }

    public Lattice GetLattice(Lattice getLattice, LatticeMatrixDirection dir)
    {
        if (getLattice == null)
        {
            return null;
        }
        return GetLattice(getLattice.x, getLattice.y, dir);
    }

    public void SetLattice(int x, int y, Lattice setLattice)
    {
        if (x < 0 || y < 0 || x >= _xCount || y >= _yCount)
        {
            return;
        }
        lattices[y * _xCount + x] = setLattice;
    }

    /// <summary>
    /// The neighbours that exist: up, down, left and right, then with isQuartet false the four
    /// diagonals too.
    /// </summary>
    public List<Lattice> GetSideLattice(int x, int y, bool isQuartet)
    {
        List<Lattice> sideLattices = new List<Lattice>();
        int[] sideX = new int[] { 0, 0, -1, 1, -1, 1, -1, 1 };
        int[] sideY = new int[] { 1, -1, 0, 0, 1, 1, -1, -1 };
        int sideCount = isQuartet ? 4 : 8;
        for (int i = 0; i < sideCount; i++)
        {
            Lattice sideLattice = GetLattice(x + sideX[i], y + sideY[i]);
            if (sideLattice != null)
            {
                sideLattices.Add(sideLattice);
            }
        }
        return sideLattices;
    }

    public LatticeMatrixLength GetMatrixWidth(int y)
    {
        List<Lattice> row = new List<Lattice>();
        for (int x = 0; x < _xCount; x++)
        {
            row.Add(GetLattice(x, y));
        }
        return GetLength(row);
    }

    public LatticeMatrixLength GetMatrixHeight(int x)
    {
        List<Lattice> column = new List<Lattice>();
        for (int y = 0; y < _yCount; y++)
        {
            column.Add(GetLattice(x, y));
        }
        return GetLength(column);
    }

    LatticeMatrixLength GetLength(List<Lattice> line)
    {
        LatticeMatrixLength matrixLength = new LatticeMatrixLength();
        matrixLength.startPos = -1;
        for (int i = 0; i < line.Count; i++)
        {
            if (line[i] != null && !line[i].isNull)
            {
                if (matrixLength.startPos < 0)
                {
                    matrixLength.startPos = i;
                }
                matrixLength.length = i + 1;
            }
        }
        if (matrixLength.startPos < 0)
        {
            matrixLength.startPos = 0;
        }
        return matrixLength;
    }
}
