/*
 * Models the barrel interior as an 8×8 grid whose rows grow downward: 1 blocks, 3 is the hole, 0
 * is empty and 4 to 6 are balls. The rotate methods turn the whole grid in place, GetStepCount
 * measures how far one ball can fall down its column, and DropBall moves it there or drops it out
 * at the hole. ballsIDExist must be refreshed before asking for a step count, since other balls
 * block only through it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MG28_Board {
	public const int SIZE = 8;
	public bool IsWin = false;
	public int[,] Matrix = { { 1, 1, 3, 1, 1, 1, 1, 1 }
							, { 1, 0, 0, 0, 0, 0, 1, 1 }
							, { 1, 0, 0, 0, 0, 0, 0, 1 }
							, { 1, 0, 0, 1, 0, 0, 0, 1 }
							, { 1, 0, 0, 0, 0, 0, 1, 1 }
							, { 1, 1, 0, 0, 5, 0, 0, 1 }
							, { 1, 4, 0, 0, 1, 0, 6, 1 }
							, { 1, 1, 1, 1, 1, 1, 1, 1 }, };

	public List<int> ballsIDExist = new List<int> ();

	private int[,] MatrixCopy (int[,] matrix, int size) {
		int[,] tempMatrix = new int[size,size];

		for (var i = 0; i < size; i++) {
			for (var j = 0; j < size; j++) {
				tempMatrix[i,j] = matrix[i,j];
			}
		}

		return tempMatrix;
	}

	public void RotateLeft () {
		var tempMatrix = MatrixCopy(Matrix, SIZE);

		for (var i = 0; i < SIZE; i++) {
			for (var j = 0; j < SIZE; j++) {
				// The copy is needed because the loop writes into the grid it reads. Cell [i,j]
				// goes to [7-j,i]; e.g. the hole at [0,2] lands at [5,0].
				Matrix[SIZE - 1 - j, i] = tempMatrix[i,j];
			}
		}
	}

	public void RotateRight () {
		var tempMatrix = MatrixCopy(Matrix, SIZE);

		for (var i = 0; i < SIZE; i++) {
			for (var j = 0; j < SIZE; j++) {
				Matrix[j, SIZE - 1 - i] = tempMatrix[i,j];
			}
		}
	}

	private Point GetBallCoord (int ballID) {
		for (var i = 0; i < SIZE; i++) {
			for (var j = 0; j < SIZE; j++) {
				if (Matrix[i, j] == ballID) {
					return new Point (i, j);
				}
			}
		}
		Debug.Log ("Exeption. ballID: " + ballID);
		return new Point (-1, -1);
	}

	private bool IsCellFree(int currentBallID, int cell)
	{
	    // Removes the moving ball's own ID so its starting cell does not block it; this edits the
	    // shared list.
	    ballsIDExist.Remove(currentBallID);
        foreach (var e in ballsIDExist)
	    {
	        if (e == cell)
	            return false;
	    }

	    return true;
	}

	public int GetStepCount (int ballID) {
		var coordBall = GetBallCoord (ballID);
		var countStep = coordBall.x;
		// The first pass tests the ball's own cell, which passes, so counting begins one row
		// below. E.g. ball 5 at [5,4] with a wall at [6,4] stops at row 6 and returns 6-1-5 = 0.
		while (Matrix[countStep, coordBall.y] != 1 && IsCellFree(ballID, Matrix[countStep, coordBall.y])) {
			countStep++;
			// On the hole the count goes one row past it, so the returned step count lands the
			// ball exactly on the hole row.
			if (Matrix[countStep, coordBall.y] == 3) {
				countStep++;
			    IsWin = true;
				break;
			}
		}

		return countStep - 1 - coordBall.x;
	}

	public bool DropBall (int countStep, int ballID) {
		var coordBall = GetBallCoord (ballID);
		// The old cell is cleared first; a ball reaching the hole is not written back, so it
		// leaves the grid and the method returns true.
		Matrix[coordBall.x, coordBall.y] = 0;
        
		if (Matrix[coordBall.x + countStep, coordBall.y] != 3) // Дошел до ямы
			Matrix[coordBall.x + countStep, coordBall.y] = ballID;
		else
		    return true;

		return false;
	}

	public bool IsWinBarrelPosition()
	{
		for (var i = 0; i < SIZE; i++)
		{
			if (Matrix[7, i] == 3)
			{
				return true;
			}
		}
		return false;
	}

	public void RemoveBallsFromMatrix()
	{
		for (var i = 0; i < SIZE; i++)
		{
			for (var j = 0; j < SIZE; j++)
			{
				if (Matrix[i, j] == 4 || Matrix[i, j] == 5 || Matrix[i, j] == 6)
				{
					Matrix[i, j] = 0;
				}	
			}
		}
	}
}
