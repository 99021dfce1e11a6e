/*
 * Scrolls the level map by keeping a small window of MapBlock prefab instances stacked vertically
 * under mapRoot. A frame after Start, it builds two adjacent blocks around a chosen level, scrolls
 * to that level and sets the background colours. Each Update checks how close the viewport is to
 * the top and bottom loaded blocks. Near an end it instantiates the neighbouring block there and
 * destroys the block at the opposite end, so the window size stays fixed. blocksOnMap,
 * upBlockRectTr and downBlockRectTr must stay consistent: the list runs bottom to top, and the two
 * transforms are its last and first entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Assertions;

public class MapManager : MonoBehaviour {
	/// <summary>
	/// Static, so it survives scene reloads: only the first Start in the process centres on the
	/// last unlocked level, and later loads use the last opened level.
	/// </summary>
	static bool firstLaunch = true;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy; a second live instance makes Awake throw.
	/// </summary>
	static MapManager instance;

	public List<GameObject> mapBlockPrefabs;
	public RectTransform mapRoot;
	public Canvas canv;
	public ScrollRect scrollRect;
	public GameObject loadingPref;

	public static  MapManager Instance {
		get {
			return instance;
		}
	}

	/// <summary>
	/// Ordered by ascending blockIndex: entry 0 is the lowest loaded block and the last entry is
	/// the highest.
	/// </summary>
	public List<MapBlock> blocksOnMap;

	public RectTransform upBlockRectTr;
	public RectTransform downBlockRectTr;

	private int curBlockArrIdOnScreen;

	[SerializeField]
	private MapScrollCorrectionValues correction;

	void Awake(){
		if (MapManager.instance != null) {
			throw new InvalidOperationException("Multiple instances of "+this.GetType().ToString()+"are not allowed!");
		} else {
			MapManager.instance = this;
		}

	}
		 
	void Start () {
		blocksOnMap = new List<MapBlock>();
		// InitMapBlocks inside this callback assigns the edge transforms and list that Update
		// reads.
		GlobalActions.Instance.InvokeWithDelay(() => {
			if(firstLaunch){
				InitMapBlocks(GameData.Get().lastUnlockLevelId);
				PositionOnLastUnlockLevel(GameData.Get().lastUnlockLevelId);
				firstLaunch = false;
			}else{
				InitMapBlocks(GameData.Get().lastOpenedLevelId);
				PositionOnLastUnlockLevel(GameData.Get().lastOpenedLevelId);
			}
			// Colours always follow the last unlocked level, even when the view is positioned on
			// the last opened one.
			ChangeBackUIColorByLevel(GameData.Get().lastUnlockLevelId);
		}, GlobalActions._waitForEndOfFrame);
	}


	private float timeC;
	void Update () {
		float pixHeight = canv.pixelRect.height;
		float yOffset = 0f;
		float edgeMargin = 10f;
		// When the canvas scale factor differs from its transform scale, the screen height is
		// converted and the edge threshold widened. For example, scaleFactor 2 with localScale 1
		// gives scaleRatio 2: half the pixel height is used, and edgeMargin becomes 20.
		if(canv.scaleFactor != canv.transform.localScale.x){
			float scaleRatio = canv.scaleFactor / canv.transform.localScale.x;
			pixHeight /= scaleRatio;
			yOffset = 0.5f * pixHeight;
			edgeMargin *= scaleRatio;
		}
		if(upBlockRectTr == null){
			return;
		}
		// Both values are divided by the canvas scale into block-local units. Up measures how far
		// the screen top has reached into the top block; Down measures the screen bottom against
		// the bottom block's position.
		float leftScreenEdgeUp = (upBlockRectTr.position.y * -1 + pixHeight - yOffset) / canv.transform.localScale.x;
		float leftScreenEdgeDown = (downBlockRectTr.position.y * -1 - yOffset ) / canv.transform.localScale.x;
		if(leftScreenEdgeUp > upBlockRectTr.rect.height - edgeMargin){
			// Swaps only if a higher prefab exists; loading one block and deleting one keeps the
			// count of loaded blocks constant.
			if(blocksOnMap[blocksOnMap.Count - 1].blockIndex < mapBlockPrefabs.Count - 1){
				LoadNextUpBlock();
				DeleteDownBlock();
			}
		}else if(leftScreenEdgeDown < edgeMargin){
			// Swaps downward only while block 0 is not yet loaded. The loading bar is shown and
			// hidden around a swap done synchronously in this frame.
			if(blocksOnMap[0].blockIndex > 0){
				if (LoadingBarView.Instance == null)
					LoadingBarView.CreateBar(loadingPref, BarAlignment.Bottom, true, 7.0f);
				else
				{
					LoadingBarView.Instance.SetAlignment(BarAlignment.Bottom);
					LoadingBarView.Instance.Show();
				}
		
				LoadNextDownBlock();
				DeleteUpBlock();
				LoadingBarView.Instance.Hide();
			}
		}
	}

	void OnDestroy(){
		MapManager.instance = null;
	}

	void LoadNextUpBlock(){
		int lastBlockInd = blocksOnMap[blocksOnMap.Count - 1].blockIndex;
		// The new block goes directly above the current top, at the top's y plus its height; for
		// example, a top at 1200 with height 1000 puts the new block at 2200. mapRoot grows by the
		// new block's height.
		GameObject prefab = mapBlockPrefabs[lastBlockInd + 1];
		GameObject go = Instantiate(prefab);
		blocksOnMap.Add(go.GetComponent<MapBlock>());

		RectTransform rectTr = blocksOnMap[blocksOnMap.Count - 1].GetRectTransform();
		rectTr.SetParent(mapRoot.transform);
		rectTr.localScale = Vector3.one;
		// Zeroing the horizontal offsets makes the block fill its anchors with no side inset,
		// while its vertical offsets are kept.
		rectTr.offsetMax = new Vector2(0f, rectTr.offsetMax.y);
		rectTr.offsetMin = new Vector2(0f, rectTr.offsetMin.y);
		Vector3 newPos = upBlockRectTr.localPosition;
		newPos.y += upBlockRectTr.rect.height;
		newPos.z = 0f;
		rectTr.localPosition = newPos;
		Vector2 newSizeDelta = mapRoot.sizeDelta;
		newSizeDelta.y += rectTr.rect.height;
		mapRoot.sizeDelta = newSizeDelta;
		upBlockRectTr = blocksOnMap[blocksOnMap.Count - 1].GetRectTransform();
	}

	/// <summary>
	/// mapRoot is not shrunk here, so the space below stays reserved and the remaining blocks keep
	/// their positions.
	/// </summary>
	void DeleteDownBlock(){
		MapBlock mb = blocksOnMap[0];
		blocksOnMap.RemoveAt(0);
		RectTransform rectTr = mb.GetRectTransform();
		Destroy (mb.gameObject);
		downBlockRectTr = blocksOnMap[0].GetRectTransform();
	}

	void LoadNextDownBlock(){
		int lastBlockInd = blocksOnMap[0].blockIndex;
		// Block 0 has nothing below it.
		if(lastBlockInd == 0){
			return;
		}
		GameObject prefab = mapBlockPrefabs[lastBlockInd - 1];
		GameObject go = Instantiate(prefab);
		blocksOnMap.Insert(0, go.GetComponent<MapBlock>());

		RectTransform rectTr = blocksOnMap[0].GetRectTransform();
		rectTr.SetParent(mapRoot.transform);
		// Keeps the hierarchy order in step with blocksOnMap.
		rectTr.SetAsFirstSibling();
		rectTr.localScale = Vector3.one;
		rectTr.offsetMax = new Vector2(0f, rectTr.offsetMax.y);
		rectTr.offsetMin = new Vector2(0f, rectTr.offsetMin.y);
		Vector3 newPos = downBlockRectTr.localPosition;
		// Placed flush below the current bottom block, in space mapRoot already reserves, so
		// mapRoot's size is unchanged.
		newPos.y -= rectTr.rect.height;
		newPos.z = 0f;
		rectTr.localPosition = newPos;
		downBlockRectTr = blocksOnMap[0].GetRectTransform();
	}

	void DeleteUpBlock(){
		MapBlock mb = blocksOnMap[blocksOnMap.Count - 1];
		blocksOnMap.RemoveAt(blocksOnMap.Count - 1);
		RectTransform rectTr = mb.GetRectTransform();
		// Shrinks mapRoot by the removed block's height so the content ends at the new top block.
		Vector2 newSizeDelta = mapRoot.sizeDelta;
		newSizeDelta.y -= rectTr.rect.height;
		mapRoot.sizeDelta = newSizeDelta;
		Destroy (mb.gameObject);
		upBlockRectTr = blocksOnMap[blocksOnMap.Count - 1].GetRectTransform();
	}

	/// <summary>
	/// Moves the lowest loaded block to y 0 and shifts the others by the same amount, sets
	/// mapRoot's height to the loaded blocks' total, and offsets the scroll position by the shift's
	/// share of that total. For example, a shift of 500 over a total of 2000 moves the position
	/// from 0.6 to 0.35.
	/// </summary>
	void CorrectPosMapBlocks(){
		float firstBlockY = 0f;
		float allBlocksHeight = 0f;
		for(int i = 0; i < blocksOnMap.Count; i++){
			RectTransform rectTr = blocksOnMap[i].GetRectTransform();
			Vector3 pos = rectTr.localPosition;
			allBlocksHeight += rectTr.rect.height;
			if(i == 0){
				firstBlockY = pos.y;
				pos.y = 0f;
				rectTr.localPosition = pos;
			}else{
				pos.y -= firstBlockY;
				rectTr.localPosition = pos;
			}
		}
		Vector2 newSizeDelta = mapRoot.sizeDelta;
		newSizeDelta.y = allBlocksHeight;
		mapRoot.sizeDelta = newSizeDelta;
		float curNorm = scrollRect.verticalNormalizedPosition;
		float shiftNorm = firstBlockY / allBlocksHeight;
		scrollRect.verticalNormalizedPosition = curNorm - shiftNorm;
	}

	public void OnLevelButtonClick(int levelId){
		ChangeBackUIColorByLevel(levelId);
	}

	/// <summary>
	/// Picks the last block whose levelIdOffet is at most levelId, which relies on ascending
	/// offsets. With offsets 0 and 20, level 25 picks the second block. If the level is below every
	/// loaded block, the colours stay unchanged.
	/// </summary>
	void ChangeBackUIColorByLevel(int levelId){
		MapBlock mb = null;
		for(int i = 0; i < blocksOnMap.Count; i++){
			if(levelId >= blocksOnMap[i].levelIdOffet){
				mb = blocksOnMap[i];
			}else if(levelId < blocksOnMap[i].levelIdOffet){
				break;
			}
		}
		if(mb == null){
			return;
		}

		UIColorizer.ScreenBgUpColor = mb.upUIColor;
		UIColorizer.ScreenBgColor = mb.downUIColor;
		UIColorizer.IngameBeginColor = mb.bgInGameBeginColor;
		UIColorizer.IngameBgColorScheme = mb.bgColorScheme;
	}
	/// <summary>
	/// Matches blockIndex exactly and sets only the two screen background colours.
	/// </summary>
	void ChangeBackUIColorByBlockId(int blockId){
		MapBlock mb = null;
		for(int i = 0; i < blocksOnMap.Count; i++){
			if(blockId  == blocksOnMap[i].blockIndex){
				mb = blocksOnMap[i];
				break;
			}
		}
		if(mb == null){
			return;
		}
		UIColorizer.ScreenBgUpColor = mb.upUIColor;
		UIColorizer.ScreenBgColor = mb.downUIColor;
	}

	void ChangeBackUIColorByBlock(MapBlock mapBlock){
		if(mapBlock == null){
			return;
		}
		
		UIColorizer.ScreenBgUpColor = mapBlock.upUIColor;
		UIColorizer.ScreenBgColor = mapBlock.downUIColor;
	}

	/// <summary>
	/// Levels 0 to 5 snap to the bottom. Otherwise a stored per-level normal wins, clamped to 0..1.
	/// Failing that, the position is computed from the button's y inside its block plus the block's
	/// y, minus a third of the canvas height, over the scrollable range. For example, (100 + 2000 −
	/// 400) / (4000 − 1200) ≈ 0.61. A level outside the loaded blocks leaves the scroll untouched.
	/// </summary>
	public void PositionOnLastUnlockLevel(int levelId){
		if (levelId <= 5) {
			scrollRect.verticalNormalizedPosition = 0f;
			return;
		}
		if (correction != null && correction.LevelNormals.Find(f => f.level == levelId) != null)
		{
			scrollRect.verticalNormalizedPosition = Mathf.Clamp01(correction.LevelNormals.Find(f => f.level == levelId).normal);
			return;
		}
		LevelButtonUI btn = null;
		MapBlock mb = null;
		for(int i = 0; i < blocksOnMap.Count; i++){
			if(levelId >= blocksOnMap[i].levelIdOffet && 
				levelId < blocksOnMap[i].levelIdOffet + blocksOnMap[i].levelButtons.Count){
				mb = blocksOnMap[i];
				btn = mb.levelButtons[levelId - mb.levelIdOffet];
				break;
			}
		}
		if(btn == null){
			return;
		}
		float normalizedPos = (btn.GetComponent<RectTransform>().localPosition.y + mb.GetRectTransform().localPosition.y - 
			canv.GetComponent<RectTransform>().sizeDelta.y / 3f)/
			(mapRoot.rect.height - canv.GetComponent<RectTransform>().sizeDelta.y);
		scrollRect.verticalNormalizedPosition = Mathf.Clamp01(normalizedPos);
	}

	/// <summary>
	/// Loads exactly two consecutive prefabs, so at least two prefabs are needed. If no prefab
	/// contains the level, the start stays at 0. A start on the last prefab is pulled back one so
	/// start + 1 exists. A level in the lower half of its block also moves the start down one; for
	/// example, with offset 40 and 20 buttons, level 45 does.
	/// </summary>
	private void InitMapBlocks(int level){
		int startBlockId = 0;
		for(int i = 0; i < mapBlockPrefabs.Count; i++){
			MapBlock mb = mapBlockPrefabs[i].GetComponent<MapBlock>();
			if(level >= mb.levelIdOffet && level < mb.levelIdOffet + mb.levelButtons.Count){
				startBlockId = i;
				break;
			}
		}
		if(startBlockId >= mapBlockPrefabs.Count - 1){
			startBlockId = mapBlockPrefabs.Count - 2;
		}
		if(startBlockId != 0){
			MapBlock mbCur = mapBlockPrefabs[startBlockId].GetComponent<MapBlock>();
			int halfCount = mbCur.levelButtons.Count / 2;
			if(level < mbCur.levelIdOffet + halfCount){
				startBlockId--;
			}
		}
		// Heights are read from the prefabs: firstBlockY sums every block below the start, so each
		// instance sits at its absolute offset, and allHeight spans block 0 through start + 1.
		float allHeight = 0f;
		float firstBlockY = 0f;
		for(int i = 0; i < startBlockId + 2; i++){
			MapBlock mb = mapBlockPrefabs[i].GetComponent<MapBlock>();
			float curBlockHeight = mb.GetComponent<RectTransform>().rect.height;
			allHeight += curBlockHeight;
			if(i < startBlockId){
				firstBlockY += curBlockHeight;
			}
		}
		float prevBlockPosY = 0f;
		for(int i = startBlockId; i < startBlockId + 2; i++){
			GameObject prefab = mapBlockPrefabs[i];
			GameObject go = Instantiate(prefab);
			blocksOnMap.Add(go.GetComponent<MapBlock>());

			RectTransform rectTr = blocksOnMap[blocksOnMap.Count - 1].GetRectTransform();
			rectTr.SetParent(mapRoot.transform);
			rectTr.localScale = Vector3.one;
			rectTr.offsetMax = new Vector2(0f, rectTr.offsetMax.y);
			rectTr.offsetMin = new Vector2(0f, rectTr.offsetMin.y);
			Vector3 newPos = rectTr.localPosition;
			if(i == startBlockId){
				newPos.y = firstBlockY;
				prevBlockPosY = firstBlockY + rectTr.rect.height;
			}else{
				newPos.y = prevBlockPosY;
				prevBlockPosY += rectTr.rect.height;
			}
			newPos.z = 0f;
			rectTr.localPosition = newPos;
		}
		downBlockRectTr = blocksOnMap[0].GetRectTransform();
		upBlockRectTr = blocksOnMap[blocksOnMap.Count - 1].GetRectTransform();
		Vector2 newSizeDelta = mapRoot.sizeDelta;
		newSizeDelta.y = allHeight;
		mapRoot.sizeDelta = newSizeDelta;
	}
}
