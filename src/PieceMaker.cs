/*
 * Builds random pieces: RandomPiece instantiates a random empty piece prefab, maps its tag to a
 * PieceType, and adds one child square per offset in Alignments. RandomSquare picks each square
 * prefab through probabilityMap, which Start builds from probabilities, so RandomPiece needs Start
 * to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PieceMaker : MonoBehaviour {
	
	public enum PieceType {
		LBlock = 0, L3Block = 1, JBlock = 2, J3Block = 3, TBlock = 4, ZBlock = 5, 
	    StraightBlock = 6, Straight3Block = 7, Straight2Block = 8, SquareBlock = 9, CrossBlock = 10
	}
	
	/// <summary>
	/// Offsets of each square from the piece pivot, in grid units; every PieceType has an entry,
	/// and SquareBlock uses half-unit offsets so its 2x2 block is centred on the pivot.
	/// </summary>
	public Dictionary<PieceType, List<Vector3>> Alignments = new Dictionary<PieceType, List<Vector3>>() {
		{
			PieceType.StraightBlock, new List<Vector3>() {
				new Vector3(0, 2, 0),
				new Vector3(0, 1, 0),
				new Vector3(0, 0, 0),
				new Vector3(0, -1, 0)
			}
		},
		{
			PieceType.Straight3Block, new List<Vector3>() {
				new Vector3(0, 1, 0),
				new Vector3(0, 0, 0),
				new Vector3(0, -1, 0)
			}	
		},
		{
			PieceType.Straight2Block, new List<Vector3>() {
				new Vector3(0, 1, 0),
				new Vector3(0, 0, 0)
			}	
		},
		{
			PieceType.LBlock, new List<Vector3>() {
				new Vector3(0, 1, 0),
				new Vector3(0, 0, 0),
				new Vector3(0, -1, 0),
				new Vector3(1, -1, 0)
			}
		},
		{
			PieceType.L3Block, new List<Vector3>() {
				new Vector3(0, 1, 0),
				new Vector3(0, 0, 0),
				new Vector3(1, 0, 0)
			}
		},
		{
			PieceType.JBlock, new List<Vector3>() {
				new Vector3(0, 1, 0),
				new Vector3(0, 0, 0),
				new Vector3(0, -1, 0),
				new Vector3(1, 1, 0)
			}
		},
		{
			PieceType.J3Block, new List<Vector3>() {
				new Vector3(0, 1, 0),
				new Vector3(0, 0, 0),
				new Vector3(-1, 0, 0)
			}
		},
		{
			PieceType.TBlock, new List<Vector3>() {
				new Vector3(0, 1, 0),
				new Vector3(-1, 0, 0),
				new Vector3(0, 0, 0),
				new Vector3(1, 0, 0)
			}
		},
		{
			PieceType.SquareBlock, new List<Vector3>() {
				new Vector3(-.5f, .5f, 0),
				new Vector3(.5f, .5f, 0),
				new Vector3(.5f, -.5f, 0),
				new Vector3(-.5f, -.5f, 0)
			}	
		},
		{
			PieceType.CrossBlock, new List<Vector3>() {
				new Vector3(0, 1, 0),
				new Vector3(-1, 0, 0),
				new Vector3(0, 0, 0),
				new Vector3(0, -1, 0),
				new Vector3(1, 0, 0)
			}	
		},
		{
			PieceType.ZBlock, new List<Vector3>() {
				new Vector3(-1, 1, 0),
				new Vector3(0, 1, 0),
				new Vector3(0, 0, 0),
				new Vector3(0, -1, 0),
				new Vector3(1, -1, 0)
			}	
		}		
	};
	
	public GameObject[] emptyPiece;
	public GameObject[] squares;
	
	public float[] probabilities;
	
	public Transform instanceParent;
	
	/// <summary>
	/// Each entry is a one-pair dictionary mapping a threshold from probabilities to that
	/// threshold's index in squares.
	/// </summary>
	private List<Dictionary<float, int>> probabilityMap;
	
	private void Start() {
		probabilityMap = new List<Dictionary<float, int>>();
		for(int i = 0; i < probabilities.Length; i++) {
			probabilityMap.Add(new Dictionary<float, int>());
			probabilityMap[i].Add(probabilities[i], i);
		}
		// Sorted ascending by threshold; e.g. probabilities {0.9, 0.3, 0.6} become thresholds 0.3,
		// 0.6, 0.9 for squares 1, 2, 0.
		probabilityMap = probabilityMap.OrderBy(o => o.Keys.First()).ToList();
	}

	public GameObject RandomPiece() {
		GameObject emptyPiece = (GameObject)Instantiate(this.emptyPiece[UnityEngine.Random.Range(0, this.emptyPiece.Length)]);
		emptyPiece.transform.parent = instanceParent;
		// The prefab's tag must exactly match a PieceType name, or Enum.Parse throws.
		PieceType type = (PieceType)Enum.Parse(typeof(PieceType), emptyPiece.tag);
		
		foreach(Vector3 location in Alignments[type]) {
			GameObject square = RandomSquare();
			square.transform.position = location;
			square.transform.parent = emptyPiece.transform;
			// Appends the real time since startup to tell square instances apart by name.
			square.name += (Time.realtimeSinceStartup);
		}
		
		return emptyPiece;
	}
	
	private GameObject RandomSquare() {
		// Thresholds act as cumulative bounds: with 0.3, 0.6, 0.9, key 0.45 selects the second; a
		// key at or above the largest matches none, so a new key is drawn and the scan repeats.
		float key = UnityEngine.Random.value;
		int boxIndex = -1;
		while(boxIndex < 0) {
			for(int i = 0; i < probabilityMap.Count; i++) {
				if(key < probabilityMap[i].Keys.First()) {
					boxIndex = i;
					break;
				}
			}
			key = UnityEngine.Random.value;
		}
		// Reads the chosen entry's only key to recover its original index into squares.
		return (GameObject)Instantiate(squares[probabilityMap[boxIndex][probabilityMap[boxIndex].Keys.First()]]);
	}
	
	
}
