/*
 * Save model that JsonUtility serializes. A GameSaveData holds the star and cup totals and one
 * PuzzleSaveData per puzzle key. Each PuzzleSaveData holds one PieceSaveData per piece, in
 * row-major order, with position, scale, quarter-turn count and placed flag. reset true tells the
 * board builder to start fresh instead of restoring.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

#region save/load
[Serializable ()]
public class PieceSaveData {

	//Positions
	public float x;
	public float y;
	public float z;

	//Scale
	public float sx;
	public float sy;
	public float sz;
	/// <summary>
	/// Quarter turns 0 to 3, replayed through rotateImmediate when the board is rebuilt.
	/// </summary>
	public int r;
	public bool isPlaced;

}


[Serializable()]
public class PuzzleSaveData {


	public List<PieceSaveData> pieces;
	public string name;

	public bool cleared;
	public bool reset;
	public string Tiempo="00:00";

	public PuzzleSaveData(string n) {
		pieces=new List<PieceSaveData>();
		cleared=false;
		reset=true;
		name=n;
		Tiempo="00:00";
	
	}

	/// <summary>
	/// Counts the pieces saved as placed.
	/// </summary>
	public int CorrectPlace(){
		int Correct=0;
		for(int i=0;i<pieces.Count;i++) {
			if(pieces[i].isPlaced==true) {
				Correct++;
			}

		}
		return Correct;
	}
	public void addNewPieces(int amount) {
		for(int i=0;i<amount;i++) {
			this.pieces.Add(new PieceSaveData());
		}
	}

}

[Serializable()]
public  class GameSaveData {

	public  List<PuzzleSaveData> puzzles;
	public int stars;
	
	public int cups;

	public GameSaveData() {
		this.puzzles=new List<PuzzleSaveData>();		
		stars =0;	
		cups =0;
	}

	public int FindIndexOf(string key){
		for (int i=0; i < this.puzzles.Count; i++) {
			if(this.puzzles[i].name==key) {
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Returns the first entry whose name equals key, or null if there is none.
	/// </summary>
	public PuzzleSaveData findPuzzle(string key) {
		foreach(PuzzleSaveData puzzle in this.puzzles) {
			if(puzzle.name==key) {
				return puzzle;
			}
		}
		return null;

	}

	public void ResetAll(){

		for (int i=this.puzzles.Count-1; i>=0;i--) {
			Debug.Log("---");
			this.puzzles.RemoveAt(i);
		}
	}

	public void removePuzzle(string key) {
		for(int i=0;i<puzzles.Count;i++) {
			if(puzzles[i].name==key) {
				puzzles.RemoveAt(i);
			}
		}
	}
}

#endregion
