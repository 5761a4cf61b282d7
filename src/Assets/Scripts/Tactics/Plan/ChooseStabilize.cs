/*
 * Lets a character pick a downed ally to stabilize by touch or mouse, and sets up the reviving
 * move once the choice is confirmed. Only the Medic spec runs any selection. On the first frame it
 * checks, it finds the reachable cells that hold dead player characters, marks those allies' name
 * labels green, selects the first one and spawns a pooled marker on each allowed cell. Dragging
 * while held, or a clean tap, then raycasts against friendly characters and grid cells to change
 * the target. Confirming or cancelling undoes the label and marker changes, and a legal confirm
 * claims cells and hands the plan to the AI.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChooseStabilize: Choice {

    public PlayerCharacter character;
    public EquipmentPiece itemToUse;
    public Camera gameCam;
    public List<GridCell> allowedCells;
    public List<Character> allowedMans;
    public GridCell cellToTarget;
    /// <summary>
    /// Defaults to Breacher until a constructor sets it: the character constructor reads the
    /// character's own spec, and the copy constructor takes the old choice's spec.
    /// </summary>
    public CharacterInfo.EnumeratedSpec charSpec = CharacterInfo.EnumeratedSpec.Breacher;
    List<PooledObject> allowedMoveIndicators;
    string targetCellIndicatorName;
    PooledObject targetCellIndicator;
    public OverlayElement overlayIcon;
    UISprite overlayIconGraphic;
    public bool usingSpecialAbility; 
    public Character targetCharacter;

    static int maxDistanceToHeal = 3;

    /// <summary>
    /// Rebuilds a choice from an earlier one, keeping its target, spec and ability flag. The item
    /// is read again from the character's current SelectedItem rather than copied. allowedCells
    /// stays null, so the cell search runs again on the first chooseForStabilize.
    /// </summary>
    public ChooseStabilize(ChooseStabilize oldChoice):base() {
        character = oldChoice.character;
        itemToUse = oldChoice.character.SelectedItem;
        usingSpecialAbility = oldChoice.usingSpecialAbility;
        charSpec = oldChoice.charSpec;

        gameCam = GameManager.m.gameCamera.camera;
        allowedMoveIndicators = new List<PooledObject>();

        cellToTarget = oldChoice.cellToTarget;
        targetCharacter = oldChoice.targetCharacter;

        // Only a Medic gets the overlay icon; for other specs it stays null, and selectTarget then
        // skips placing it.
        if (charSpec == CharacterInfo.EnumeratedSpec.Medic)
        {
            overlayIcon = GameManager.m.stabilizeIcon;
            overlayIconGraphic = overlayIcon.GetComponent<UISprite>();
        }
        if (cellToTarget != null && targetCellIndicator != null) {
            targetCellIndicator.gameObject.SetActive(true);
            targetCellIndicator.transform.position = new Vector3(cellToTarget.position.x, 0.0f, cellToTarget.position.z);
        }
    }

    /// <summary>
    /// Fresh choice for a character; it always counts as using the special ability.
    /// </summary>
    public ChooseStabilize(PlayerCharacter _character):base() {
        character = _character;
        itemToUse = character.SelectedItem;
        gameCam = GameManager.m.gameCamera.camera;
        charSpec = character.myInfo.enumeratedSpec;
        if (charSpec == CharacterInfo.EnumeratedSpec.Medic) {
            overlayIcon = GameManager.m.stabilizeIcon;
            overlayIconGraphic = overlayIcon.GetComponent<UISprite>();
        }
        allowedMoveIndicators = new List<PooledObject>();
        usingSpecialAbility = true;
    }

    /// <summary>
    /// A Medic needs a chosen target before confirming; every other spec may confirm at once.
    /// </summary>
    public override bool legalToConfirm() {
        if (charSpec == CharacterInfo.EnumeratedSpec.Breacher)
        {
            return true;
        }
        else if (charSpec == CharacterInfo.EnumeratedSpec.Medic)
        {
            return targetCharacter != null;
        }
        return true;
    }

    /// <summary>
    /// Input is ticked every frame before anything reads it; only the Medic branch does any target
    /// selection.
    /// </summary>
    public override void checkChoice() {
        base.checkChoice();
        GarnotixInput.Tick();
        if (charSpec == CharacterInfo.EnumeratedSpec.Breacher) {
        } else if (charSpec == CharacterInfo.EnumeratedSpec.Medic) {
            chooseForStabilize();
        }
    }

    /// <summary>
    /// Selection is skipped once the choice is made, while the camera moves, or during a
    /// multi-touch gesture such as a pinch.
    /// </summary>
    public void chooseForStabilize() {
        if (choiceMade)
            return;
        
        if (GameManager.m.gameCamera.isCameraMoving())
            return;
        
        if (Input.touchCount > 1)
            return;
        
        // The allowed cells are computed lazily on the first frame that gets past the guards
        // above.
        if (allowedCells == null)
            findAllowedReviveCells();
        
        // This is the press-and-drag path, taken only when the press did not start over UI and the
        // finger did not move on first touch. Releasing clears the camera claim, and holding keeps
        // retargeting under the finger while claiming camera movement so the drag does not pan.
        if (!GarnotixInput.wasHoveredObject && !GarnotixInput.FingerMovedOnFirstDown()) {
            if (GarnotixInput.GetMouseButtonUp()) {
                GameManager.m.gameCamera.movementClaimed = false; //force release
            }
            else if (GarnotixInput.GetMouseButton()) {
                RaycastHit hit;
                if (Physics.Raycast(gameCam.ScreenPointToRay(GarnotixInput.lastPosition),out hit,1000f,LayerMasks.friendlyOrPassableGrid)) {
                    //check for direct character selection
                    PlayerCharacter potentialTarget = hit.collider.GetComponent<PlayerCharacter>();
                    // A character hit always returns, even when that ally is not allowed, so the
                    // cell check below never runs for that hit.
                    if (potentialTarget != null) {
                        if (allowedMans.Contains(potentialTarget)) {
                            GameManager.m.gameCamera.movementClaimed = true;
                            selectTarget(potentialTarget);
                            NGUI_TacOverlay.tacOverlay.slideInChoices();
                        }
                        return;
                    }
                    //then check for cell highlight selection
                    GridCell potentialCell = DrawnPath.Vec3ToGridCell(hit.point);
                    if (potentialCell != null) {
                        if (allowedCells.Contains(potentialCell)) {
                            GameManager.m.gameCamera.movementClaimed = true;
                            // Maps the highlighted cell to the allowed ally standing on it, so
                            // selection works on the ground as well as on the body.
                            selectTarget(allowedMans.Find(m => m.MyGridCell == potentialCell));
                            NGUI_TacOverlay.tacOverlay.slideInChoices();
                        }
                    }
                }
            }
        }
        
        // This is the tap path: a release with no finger movement since the first touch and no UI
        // under the pointer selects with the same rules as the drag path.
        if (GarnotixInput.GetMouseButtonUp() && !GarnotixInput.FingerMovedSinceFirstDown() && !UICamera.hoveredObject) {
            GameManager.m.gameCamera.movementClaimed = false; //force release
            RaycastHit hit;
            if (Physics.Raycast(gameCam.ScreenPointToRay(GarnotixInput.lastPosition),out hit,1000f,LayerMasks.friendlyOrPassableGrid)) {
                //check for direct character selection
                PlayerCharacter potentialTarget = hit.collider.GetComponent<PlayerCharacter>();
                if (potentialTarget != null) {
                    if (allowedMans.Contains(potentialTarget)) {
                        selectTarget(potentialTarget);
                        NGUI_TacOverlay.tacOverlay.slideInChoices();
                    }
                    return;
                }
                //then check for cell highlight selection
                GridCell potentialCell = DrawnPath.Vec3ToGridCell(hit.point);
                if (potentialCell != null) {
                    if (allowedCells.Contains(potentialCell)) {
                        selectTarget(allowedMans.Find(m => m.MyGridCell == potentialCell));
                        NGUI_TacOverlay.tacOverlay.slideInChoices();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Takes the cell's first occupant as the target, so the cell is expected to hold someone.
    /// </summary>
    public void selectTarget(GridCell cell) {
        cellToTarget = cell;
        targetCharacter = cell.occupants[0];
        if (targetCellIndicator != null) {
            targetCellIndicator.gameObject.SetActive(true);
            targetCellIndicator.transform.position = new Vector3(cellToTarget.position.x, 0.0f, cellToTarget.position.z);
        }
        if (overlayIcon != null) {
            // The icon floats one unit above the cell, while the cell indicator sits on the ground
            // at height zero.
            overlayIcon.worldPosition = new Vector3(cellToTarget.position.x, 1.0f, cellToTarget.position.z);
            overlayIconGraphic.enabled = true;
        }
    }

    public void selectTarget(Character guy) {
        cellToTarget = guy.MyGridCell;
        targetCharacter = guy;
        if (targetCellIndicator != null) {
            targetCellIndicator.gameObject.SetActive(true);
            targetCellIndicator.transform.position = new Vector3(cellToTarget.position.x, 0.0f, cellToTarget.position.z);
        }
        if (overlayIcon != null) {
            overlayIcon.worldPosition = new Vector3(cellToTarget.position.x, 1.0f, cellToTarget.position.z);
            overlayIconGraphic.enabled = true;
        }
    }

    /// <summary>
    /// Asks the character's cell for revivable cells within the path distance the character can
    /// cover in GameManager.timeForMovement. Only dead player characters on those cells become
    /// allowed, and their name labels are shown green. The first ally found is preselected, so a
    /// Medic starts with a legal target whenever one exists. Each allowed cell gets a pooled marker
    /// lifted 0.1 above it.
    /// </summary>
    public void findAllowedReviveCells() {
        allowedCells = new List<GridCell>();
        allowedMans = new List<Character>();

        allowedCells = character.MyGridCell.reachableGuysToRevive(character.currentMaxPathDistance(GameManager.timeForMovement));

        foreach (PlayerCharacter guy in GameManager.m.playerCharacters) {
            if (guy.isDead() && allowedCells.Contains(guy.MyGridCell)) {
                allowedMans.Add(guy);
                guy.myName.isActive = true;
                guy.myName.GetComponent<UILabel>().color = Color.green;
            }
        }

        if (allowedMans.Count > 0) {
            selectTarget(allowedMans[0]);
        }

        foreach (GridCell cell in allowedCells) {
            allowedMoveIndicators.Add(PoolManager.p.SpawnPooledObject(
                "AllowedCell",
                cell.position + new Vector3(0.0f, 0.1f,
                    0.0f), Quaternion.identity));
        }
    }

    /// <summary>
    /// Resets the name labels of every dead player character, not only the allowed ones. It then
    /// hides the icon, returns the markers to the pool and releases any claim on the target cell.
    /// </summary>
    public override void choiceCanceled() {
        foreach (PlayerCharacter guy in GameManager.m.playerCharacters) {
            if (guy.isDead()) {
                guy.myName.isActive = false;
                guy.myName.GetComponent<UILabel>().color = Color.white;
            }
        }
        if (overlayIconGraphic != null)
            overlayIconGraphic.enabled = false;

        foreach (PooledObject indicator in allowedMoveIndicators) {
            indicator.ReturnToPool();
        }
        if (targetCellIndicator != null)
            targetCellIndicator.ReturnToPool();
        if (allowedCells != null)
            allowedCells.Clear();
        if (cellToTarget != null)
            cellToTarget.unclaim();
        base.choiceCanceled();
    }

    /// <summary>
    /// Does the same cleanup as cancelling and plays the character's confirm voice line. This
    /// cleanup happens even when the choice is not legal; only a legal choice claims the cells and
    /// assigns the AI.
    /// </summary>
    public override void choiceConfirmed() {
        foreach (PlayerCharacter guy in GameManager.m.playerCharacters) {
            if (guy.isDead()) {
                guy.myName.isActive = false;
                guy.myName.GetComponent<UILabel>().color = Color.white;
            }
        }
        AudioController.Play(character.voiceType + "Confirm", 0.7f, 0.1f);
        if (overlayIconGraphic != null)
            overlayIconGraphic.enabled = false;
        foreach (PooledObject indicator in allowedMoveIndicators) {
            indicator.ReturnToPool();
        }
        if (targetCellIndicator != null)
            targetCellIndicator.ReturnToPool();
        if (allowedCells != null)
            allowedCells.Clear();

        if (legalToConfirm()) {
            //"claim" this as my cell... which is needed for enemy to path around me
            character.MyGridCell.claim();
            // The target cell is claimed as well, so other paths treat the ally's cell as taken.
            if (cellToTarget != null)
                cellToTarget.claim(); 

            //MUST GO BEFORE assignToAI
            GameManager.m.makeCurrSoldierPathsLegal();
            parentTactic.assignAI();
        }
    }
}
