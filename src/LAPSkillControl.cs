/*
 * Singleton that works out which board gems a special gem removes. doCheckToDeleteByUFO picks one
 * of three private routines by the gem's color; each adds gems to a list the caller passes in and
 * hands skill gems and unfired UFO gems to DiamondControl queues. The public bomb*Gem methods
 * instead return sets for one area, line or color. _rowList and _colList remember lines already
 * swept until resetColRowList runs, and _colorStrList collects chosen colors until
 * clearBombColorList or resetColor runs. The player's upgradeUFO level widens each effect at
 * thresholds above 0, 2 and 4.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Control of skill which showing on diamond after launch users choose some, and also need have change a precent of skill for some diamons because skill who user choose.
/// </summary>
public class LAPSkillControl:Singleton<LAPSkillControl>
{
	/// <summary>
	/// Scratch gem data written by bombGem and setObj and read by setgemToList.
	/// </summary>
	private LAPDiamond _diamondCo;
	private string _colorStr;
	private GameObject _gemObj;
	/// <summary>
	/// Column indices already swept by checkGemToBombLine; a listed column is skipped until
	/// resetColRowList.
	/// </summary>
	private List<int> _colList = new List<int>();
	/// <summary>
	/// Row indices already swept by checkGemToBombLine, kept under the same rule as _colList.
	/// </summary>
	private List<int> _rowList = new List<int>();
	/// <summary>
	/// bombGem clears and returns this same set on every call, so a set a caller holds empties on
	/// the next call.
	/// </summary>
	private HashSet<GameObject> _forBombDelete = new HashSet<GameObject>();
	/// <summary>
	/// Colors chosen by the color bombs; it grows across calls until cleared.
	/// </summary>
	private HashSet<string> _colorStrList = new HashSet<string>();

	/// <summary>
	/// Clearing both lists lets the next line bombs sweep rows and columns that were already swept.
	/// </summary>
	public void resetColRowList()
	{
		if(_colList.Count > 0)
		{
			_colList.Clear();
		}
		
		if(_rowList.Count > 0)
		{
			_rowList.Clear();
		}
	}

	/// <summary>
	/// Sets isDoSkill before the routine runs, so a chain that reaches the same gem again returns
	/// at the first check. A gem of any other color leaves the list and the flag as they were.
	/// </summary>
	public void doCheckToDeleteByUFO(List<LAPDiamond> tgList,LAPDiamond diamondCO)
	{
		if(diamondCO.isDoSkill)
		{
			return;
		}

		if(diamondCO.color == DiamondControl.BOMB)
		{
			diamondCO.isDoSkill = true;
			Singleton<LAPSkillControl>.instance.checkGemToBomb(tgList,diamondCO);
		}
		else if(diamondCO.color == DiamondControl.BOMBCOLOR)
		{
			diamondCO.isDoSkill = true;
			Singleton<LAPSkillControl>.instance.checkGemToBombColor(tgList,diamondCO);
		}
		else if(diamondCO.color == DiamondControl.BOMBLINE)
		{
			diamondCO.isDoSkill = true;
			Singleton<LAPSkillControl>.instance.checkGemToBombLine(tgList,diamondCO);
		}
	}

	/// <summary>
	/// Adds the gem and its eight neighbours; row and column offsets go to addGemFromRowColToList
	/// unchecked, even at the board edge.
	/// </summary>
	private void checkGemToBomb(List<LAPDiamond> tgList,LAPDiamond diamondCO)
	{
		if(!tgList.Contains(diamondCO))
		{
			tgList.Add(diamondCO);
		}

		int row = diamondCO.row;
		int col = diamondCO.col;

		Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row-1,col,true);
		Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row+1,col,true);
		Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row,col-1,true);
		Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row,col+1,true);
		Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row-1,col+1,true);
		Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row-1,col-1,true);
		Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row+1,col+1,true);
		Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row+1,col-1,true);

		// Above level 2 the area becomes the full 5x5 square: for a gem at row 3, col 3, that
		// means every cell in rows 1 to 5 and cols 1 to 5.
		if(LAPPlayerInfo.instance.upgradeUFO > 2)
		{
			Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row-2,col,true);
			Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row+2,col,true);
			Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row,col-2,true);
			Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row,col+2,true);
			Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row-2,col+2,true);
			Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row-2,col-2,true);
			Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row+2,col+2,true);
			Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row+2,col-2,true);

			Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row-2,col-1,true);
			Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row-2,col+1,true);
			Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row-1,col-2,true);
			Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row+1,col-2,true);
			Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row+2,col-1,true);
			Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row+2,col+1,true);
			Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row-1,col+2,true);
			Singleton<DiamondControl>.instance.addGemFromRowColToList(tgList,row+1,col+2,true);
		}
	}

	/// <summary>
	/// Picks one color, or two different colors above level 2 of 4, and adds every gem on the board
	/// whose color is in _colorStrList.
	/// </summary>
	private void checkGemToBombColor(List<LAPDiamond> tgList,LAPDiamond diamondCO)
	{
		if(!tgList.Contains(diamondCO))
		{
			tgList.Add(diamondCO);
		}
		
		string firstColor = Singleton<DiamondControl>.instance.randomColor();

		// The set is not cleared here, so colors chosen in earlier calls still match until
		// clearBombColorList runs.
		_colorStrList.Add(firstColor);
		
		if(LAPPlayerInfo.instance.upgradeUFO > 4)
		{
			string secondColor =  Singleton<DiamondControl>.instance.randomColor();
			
			// The redraw ends only if randomColor can return a color other than firstColor.
			while(secondColor == firstColor)
			{
				secondColor =  Singleton<DiamondControl>.instance.randomColor();
			}
			
			_colorStrList.Add(secondColor);
		}

		LAPDiamond gemCO;
		// Goes through every cell from 0 to maxRow-1 and from 0 to maxCol-1.
		for(int row = 0; row < Singleton<DiamondControl>.instance.maxRow; row ++)
		{
			for(int col = 0; col < Singleton<DiamondControl>.instance.maxCol; col ++)
			{
				gemCO = Singleton<DiamondControl>.instance.getGemCoList(row,col);
				if(_colorStrList.Contains(gemCO.color))
				{
					// Skill gems are also put into DiamondControl's bomb or color skill queue, as
					// well as being added to tgList.
					if(gemCO.skillSlug !=string.Empty)
					{
						if(gemCO.skillSlug == LAPPlayerInfo.BOMBSKILL)
						{
							Singleton<DiamondControl>.instance.addBombSkillList(gemCO);
						}
						else if(gemCO.skillSlug == LAPPlayerInfo.SORTCOLORSKILL)
						{
							Singleton<DiamondControl>.instance.addColorSkillList(gemCO);
						}
					}

					if(!tgList.Contains(gemCO))
					{
						tgList.Add(gemCO);
					}
				}
			}
		}
	}

	/// <summary>
	/// Sweeps the gem's row; above level 0 it also sweeps the gem's column, and above level 4 the
	/// rows and columns next to it. Each line is swept once until resetColRowList. In every sweep,
	/// a UFO gem that has not fired goes to the after-combo queue instead of tgList; other gems
	/// have their skills queued and are added.
	/// </summary>
	private void checkGemToBombLine(List<LAPDiamond> tgList,LAPDiamond diamondCO)
	{
		int row = diamondCO.row;
		int col;
		// A row already in _rowList is skipped, but the gem itself is still added at the end.
		if(!_rowList.Contains(row))
		{
			_rowList.Add(row);
			List<LAPDiamond> coList = Singleton<DiamondControl>.instance.getGemCoListFromRow(row);
			foreach (LAPDiamond item in coList)
			{
				// The dispatcher has already set isDoSkill on the source gem, so the source gem
				// takes the else branch and is added like a plain gem.
				if(item.isUFOColor&&!item.isDoSkill)
				{
					if(item.color == DiamondControl.BOMBLINE)
					{
						// At level 0, another line bomb in the row is added at once and marked as
						// fired, so doCheckToDeleteByUFO will not set it off later.
						if(LAPPlayerInfo.instance.upgradeUFO == 0)
						{
							if(!tgList.Contains(item))
								tgList.Add(item);
							item.isDoSkill = true;
						}
						else
						{
							// Above level 0, the line bomb is queued to fire after the combo
							// instead.
							Singleton<DiamondControl>.instance.addUfoBombAfterComboList(item);
						}
					}
					else
					{
						Singleton<DiamondControl>.instance.addUfoBombAfterComboList(item);
					}
				}
				else
				{
					if(item.skillSlug != string.Empty)
					{
						if(item.skillSlug == LAPPlayerInfo.BOMBSKILL)
						{
							Singleton<DiamondControl>.instance.addBombSkillList(item);
						}
						else if(item.skillSlug == LAPPlayerInfo.SORTCOLORSKILL)
						{
							Singleton<DiamondControl>.instance.addColorSkillList(item);
						}
					}
					
					if(!tgList.Contains(item))
						tgList.Add(item);
				}
			}
		}
		
		if(LAPPlayerInfo.instance.upgradeUFO > 0)
		{
			col = diamondCO.col;
			// Column sweeps use the same skip rule as rows, through _colList.
			if(!_colList.Contains(col))
			{
				_colList.Add(col);
				HashSet<LAPDiamond> coSet = Singleton<DiamondControl>.instance.getGemCoHsListFromCol(col);
				foreach (LAPDiamond item in coSet)
				{
					if(item.isUFOColor&&!item.isDoSkill)
					{
						Singleton<DiamondControl>.instance.addUfoBombAfterComboList(item);
					}
					else
					{
						if(item.skillSlug != string.Empty)
						{
							if(item.skillSlug == LAPPlayerInfo.BOMBSKILL)
							{
								Singleton<DiamondControl>.instance.addBombSkillList(item);
							}
							else if(item.skillSlug == LAPPlayerInfo.SORTCOLORSKILL)
							{
								Singleton<DiamondControl>.instance.addColorSkillList(item);
							}
						}
						
						if(!tgList.Contains(item))
							tgList.Add(item);
					}
				}
			}
			
			// The lines next to the gem are checked against 0 and maxCol-1 or maxRow-1. For
			// example, row 0, col 4 on an 8-column board sweeps rows 0 and 1 and columns 3, 4 and
			// 5.
			if(LAPPlayerInfo.instance.upgradeUFO > 4)
			{
				if(col > 0)
				{
					int col2 = col-1;
					if(!_colList.Contains(col2))
					{
						_colList.Add(col2);
						HashSet<LAPDiamond> coSet = Singleton<DiamondControl>.instance.getGemCoHsListFromCol(col2);
						foreach (LAPDiamond item in coSet)
						{
							if(item.isUFOColor&&!item.isDoSkill)
							{
								Singleton<DiamondControl>.instance.addUfoBombAfterComboList(item);
							}
							else
							{
								if(item.skillSlug != string.Empty)
								{
									if(item.skillSlug == LAPPlayerInfo.BOMBSKILL)
									{
										Singleton<DiamondControl>.instance.addBombSkillList(item);
									}
									else if(item.skillSlug == LAPPlayerInfo.SORTCOLORSKILL)
									{
										Singleton<DiamondControl>.instance.addColorSkillList(item);
									}
								}
								
								if(!tgList.Contains(item))
									tgList.Add(item);
							}
						}
					}
				}

				if(col < Singleton<DiamondControl>.instance.maxCol-1)
				{
					int col2 = col+1;
					if(!_colList.Contains(col2))
					{
						_colList.Add(col2);
						HashSet<LAPDiamond> coSet = Singleton<DiamondControl>.instance.getGemCoHsListFromCol(col2);
						foreach (LAPDiamond item in coSet)
						{
							if(item.isUFOColor&&!item.isDoSkill)
							{
								Singleton<DiamondControl>.instance.addUfoBombAfterComboList(item);
							}
							else
							{
								if(item.skillSlug != string.Empty)
								{
									if(item.skillSlug == LAPPlayerInfo.BOMBSKILL)
									{
										Singleton<DiamondControl>.instance.addBombSkillList(item);
									}
									else if(item.skillSlug == LAPPlayerInfo.SORTCOLORSKILL)
									{
										Singleton<DiamondControl>.instance.addColorSkillList(item);
									}
								}
								
								if(!tgList.Contains(item))
									tgList.Add(item);
							}
						}
					}
				}
				
				if(row > 0)
				{
					int row2 = row-1;
					if(!_rowList.Contains(row2))
					{
						_rowList.Add(row2);
						List<LAPDiamond> coList = Singleton<DiamondControl>.instance.getGemCoListFromRow(row2);
						foreach (LAPDiamond item in coList)
						{
							if(item.isUFOColor&&!item.isDoSkill)
							{
								Singleton<DiamondControl>.instance.addUfoBombAfterComboList(item);
							}
							else
							{
								if(item.skillSlug != string.Empty)
								{
									if(item.skillSlug == LAPPlayerInfo.BOMBSKILL)
									{
										Singleton<DiamondControl>.instance.addBombSkillList(item);
									}
									else if(item.skillSlug == LAPPlayerInfo.SORTCOLORSKILL)
									{
										Singleton<DiamondControl>.instance.addColorSkillList(item);
									}
								}
								
								if(!tgList.Contains(item))
									tgList.Add(item);
							}
						}
					}
				}

				if(row < Singleton<DiamondControl>.instance.maxRow-1)
				{
					int row2 = row+1;
					if(!_rowList.Contains(row2))
					{
						_rowList.Add(row2);
						List<LAPDiamond> coList = Singleton<DiamondControl>.instance.getGemCoListFromRow(row2);
						foreach (LAPDiamond item in coList)
						{
							if(item.isUFOColor&&!item.isDoSkill)
							{
								Singleton<DiamondControl>.instance.addUfoBombAfterComboList(item);
							}
							else
							{
								if(item.skillSlug != string.Empty)
								{
									if(item.skillSlug == LAPPlayerInfo.BOMBSKILL)
									{
										Singleton<DiamondControl>.instance.addBombSkillList(item);
									}
									if(item.skillSlug == LAPPlayerInfo.SORTCOLORSKILL)
									{
										Singleton<DiamondControl>.instance.addColorSkillList(item);
									}
								}			
								
								if(!tgList.Contains(item))
									tgList.Add(item);
							}
						}
					}
				}
			}
		}

		// Makes sure the source gem ends up in tgList even when its row was already swept.
		if(!tgList.Contains(diamondCO))
		{
			tgList.Add(diamondCO);
		}
	}

	/// <summary>
	/// The last color picked by bombColorGem(LAPDiamond); null until then and empty after
	/// resetColor.
	/// </summary>
	public string bombColorStr
	{
		get{return _colorStr;}
	}

	/// <summary>
	/// Returns the live set itself, so a caller that changes it changes this singleton's state.
	/// </summary>
	public HashSet<string> bombColorStrList
	{
		get{return _colorStrList;}
	}

	private void addBombColorStrList(string color)
	{
		if(!_colorStrList.Contains(color))
		{
			_colorStrList.Add(color);
		}
	}

	/// <summary>
	/// Empties _colorStrList, so the next color bomb matches only the colors it picks itself.
	/// </summary>
	public void clearBombColorList()
	{
		_colorStrList.Clear();
	}

	/// <summary>
	/// Clears both the single color and the color set.
	/// </summary>
	public void resetColor()
	{
		_colorStr = string.Empty;
		clearBombColorList();
	}

	/// <summary>
	/// Stores both the gem's object and its data in the shared fields that setgemToList reads next.
	/// </summary>
	private void setObj(int row,int col)
	{
		_gemObj = Singleton<DiamondControl>.instance.getGemInList(row,col);
		_diamondCo = Singleton<DiamondControl>.instance.getObjToCo(_gemObj);
	}

	private void setgemToList(string color)
	{
		// A neighbour is taken when its color differs from color, or when both are empty. With the
		// default empty color every neighbour is taken; with color "red", red neighbours are
		// skipped.
		if(_diamondCo.color != color ||(_diamondCo.color == color && color == string.Empty) )
		{
			if(!_forBombDelete.Contains(_gemObj))
			{
				_forBombDelete.Add(_gemObj);
			}
		}
	}

	/// <summary>
	/// Gathers the up-to-eight neighbours of obj, without obj itself, filtered by setgemToList. At
	/// row 0, col 0, only (1,0), (1,1) and (0,1) are checked.
	/// </summary>
	public HashSet<GameObject> bombGem(GameObject obj,string colorStr = "")
	{
		// The shared set is reused, so it is emptied first to drop the last call's result.
		_forBombDelete.Clear();
		_diamondCo = Singleton<DiamondControl>.instance.getObjToCo(obj);

		int row = _diamondCo.row;
		int col = _diamondCo.col;
		int maxRow	= Singleton<DiamondControl>.instance.maxRow;
		int maxCol	= Singleton<DiamondControl>.instance.maxCol;

		// Only neighbours inside the grid are taken: row+1 stops at maxRow-1 and col+1 at maxCol-1.
		if(row < maxRow - 1)//1
		{
			setObj(row+1,col);
			setgemToList(colorStr);

			if(col > 0)
			{//2
				setObj(row+1,col-1);
				setgemToList(colorStr);
			}

			if(col < maxCol - 1)
			{//3
				setObj(row+1,col+1);
				setgemToList(colorStr);
			}
		}

		if(row > 0)//1
		{
			setObj(row-1,col);
			setgemToList(colorStr);
			
			if(col > 0)
			{//2
				setObj(row-1,col-1);
				setgemToList(colorStr);
			}
			
			if(col < maxCol - 1)
			{//3
				setObj(row-1,col+1);
				setgemToList(colorStr);
			}
		}

		if(col < maxCol - 1)
		{
			setObj(row,col+1);
			setgemToList(colorStr);
		}

		if(col > 0)
		{
			setObj(row,col-1);
			setgemToList(colorStr);
		}

		return _forBombDelete;
	}

	/// <summary>
	/// Returns the gems of a row, with its column added above level 0 and the lines next to it
	/// above level 4. Unlike checkGemToBombLine, it neither queues skills nor tracks swept lines.
	/// </summary>
	public HashSet<LAPDiamond> bombLineGem(int row,int col)
	{
		Debug.Log("in bombLineGem");
		// Gems from the other lines are added into this set for the row rather than into a new
		// one.
		HashSet<LAPDiamond> forBombDelete = Singleton<DiamondControl>.instance.getGemCoHsListFromRow(row);
		Debug.Log("row count = " + forBombDelete.Count);


		if(LAPPlayerInfo.instance.upgradeUFO > 0)
		{
			HashSet<LAPDiamond> colGems = Singleton<DiamondControl>.instance.getGemCoHsListFromCol(col);
			Debug.Log("col count = " + colGems.Count);
			foreach (LAPDiamond item in colGems)
			{
				forBombDelete.Add(item);
			}
		}

		// Above level 4, an inner cell gets rows row-1 to row+1 and columns col-1 to col+1; at the
		// edges the lines beyond the board are left out.
		if(LAPPlayerInfo.instance.upgradeUFO > 4)
		{
			if(col > 0)
			{
				int col2 = col-1;
				HashSet<LAPDiamond> colGems = Singleton<DiamondControl>.instance.getGemCoHsListFromCol(col2);
				foreach (LAPDiamond item in colGems)
				{
					forBombDelete.Add(item);
				}
			}

			if (col < Singleton<DiamondControl>.instance.maxCol-1)
			{
				int col2 = col+1;
				HashSet<LAPDiamond> colGems = Singleton<DiamondControl>.instance.getGemCoHsListFromCol(col2);
				foreach (LAPDiamond item in colGems)
				{
					forBombDelete.Add(item);
				}
			}

			if(row > 0)
			{
				int row2 = row-1;
				HashSet<LAPDiamond> rowGems = Singleton<DiamondControl>.instance.getGemCoHsListFromRow(row2);
				foreach (LAPDiamond item in rowGems)
				{
					forBombDelete.Add(item);
				}
			}

			if(row < Singleton<DiamondControl>.instance.maxRow-1)
			{
				int row2 = row+1;
				HashSet<LAPDiamond> rowGems = Singleton<DiamondControl>.instance.getGemCoHsListFromRow(row2);
				foreach (LAPDiamond item in rowGems)
				{
					forBombDelete.Add(item);
				}
			}
		}

		return forBombDelete;
	}

	/// <summary>
	/// Picks one random color and saves it for bombColorStr; _colorStrList is left as it was.
	/// </summary>
	public HashSet<LAPDiamond> bombColorGem(LAPDiamond obj)
	{
		string color = Singleton<DiamondControl>.instance.randomColor();
		// Saved so that bombColorStr can report which color this call used.
		_colorStr = color;
		HashSet<LAPDiamond> forBombDelete = Singleton<DiamondControl>.instance.getColorGemCoListFromDic(color);

		Debug.Log("bombColor is = " + color);

		return forBombDelete;
	}

	/// <summary>
	/// Returns the gems of one random color, and above level 4 those of a second, different color
	/// too; each chosen color goes into _colorStrList.
	/// </summary>
	public HashSet<LAPDiamond> bombColorGem(int colornum  = 1)
	{
		string firstColor = Singleton<DiamondControl>.instance.randomColor();
		HashSet<LAPDiamond> forBombDelete = Singleton<DiamondControl>.instance.getColorGemCoListFromDic(firstColor);
		addBombColorStrList(firstColor);
		
		if(LAPPlayerInfo.instance.upgradeUFO > 4)
		{
			string secondColor =  Singleton<DiamondControl>.instance.randomColor();
			
			while(firstColor == secondColor)
			{
				secondColor =  Singleton<DiamondControl>.instance.randomColor();
			}
			
			addBombColorStrList(secondColor);
			
			HashSet<LAPDiamond> forBombDelete2 = Singleton<DiamondControl>.instance.getColorGemCoListFromDic(secondColor);

			// The second color's gems are added into the set returned for the first color.
			foreach (LAPDiamond item in forBombDelete2)
			{
				forBombDelete.Add(item);
			}
			
			Debug.Log("in bombColor ; color1 = " + firstColor + " ; color2 = " + secondColor );
		}

		return forBombDelete;
	}
}
