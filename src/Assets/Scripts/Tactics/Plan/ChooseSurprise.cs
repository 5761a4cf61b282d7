using UnityEngine;

/// <summary>
/// Picks an enemy target for a special attack by touch or mouse and shows the shared target icon
/// over it. While no target is set, every frame picks the first living, visible enemy as a default.
/// Once a target is set, the icon follows that enemy's position. A press-and-drag or a clean tap
/// then raycasts against enemies and grid cells to change the target, and hidden enemies are never
/// picked. Confirming needs a target, claims the character's own cell and hands the plan to the AI.
/// </summary>
public class ChooseSurprise: Choice {

    public PlayerCharacter character;
    public Camera gameCam;
    public OverlayElement overlayIcon;
    UISprite overlayIconGraphic;
    public Character targetCharacter;

    public ChooseSurprise(PlayerCharacter _character):base() {
        character = _character;
        gameCam = GameManager.m.gameCamera.camera;
        overlayIcon = GameManager.m.targetIcon;
        overlayIconGraphic = overlayIcon.GetComponent<UISprite>();
        targetCharacter = null;
    }

    /// <summary>
    /// Copying re-selects the old target so the icon is placed over it again straight away.
    /// </summary>
    public ChooseSurprise(ChooseSurprise oldChoice):base() {
        character = oldChoice.character;
        gameCam = GameManager.m.gameCamera.camera;
        overlayIcon = GameManager.m.targetIcon;
        overlayIconGraphic = overlayIcon.GetComponent<UISprite>();
        targetCharacter = oldChoice.targetCharacter;
        if (targetCharacter != null) {
            selectTarget(targetCharacter);
        }
    }

    public override bool legalToConfirm() {
        return targetCharacter != null;
    }

    public override void checkChoice() {
        base.checkChoice();
        // Input is ticked here and again at the start of chooseForSniper, so it advances twice on
        // each checkChoice.
        GarnotixInput.Tick();
        chooseForSniper();
    }

    public void chooseForSniper() {
        GarnotixInput.Tick();
        // Returns early only when the game camera is disabled and no UI element is hovered.
        if (!gameCam.enabled && !UICamera.hoveredObject) {
            return;
        }
        if (choiceMade)
            return;
        
        if (GameManager.m.gameCamera.isCameraMoving())
            return;
        
        if (Input.touchCount > 1)
            return;
        

        // With no target, a default is searched for every frame. With a target, the icon follows
        // the enemy's transform, so it stays over an enemy that moves.
        if (targetCharacter == null) {
            findDefaultGuyToSnipe();
        } else {
            if (overlayIcon != null) {
                overlayIcon.worldPosition = new Vector3(targetCharacter.transform.position.x, 1.0f, targetCharacter.transform.position.z);
                overlayIconGraphic.enabled = true;
            }
        }

        if (!GarnotixInput.wasHoveredObject && !GarnotixInput.FingerMovedOnFirstDown()) {
            if (GarnotixInput.GetMouseButtonUp()) {
                GameManager.m.gameCamera.movementClaimed = false; //force release
            }
            else if (GarnotixInput.GetMouseButton()) {
                RaycastHit hit;
                if (Physics.Raycast(gameCam.ScreenPointToRay(GarnotixInput.lastPosition),out hit,1000f,LayerMasks.enemyOrPassableGrid)) {
                    //check for direct character selection
                    EnemyCharacter potentialTarget = hit.collider.GetComponent<EnemyCharacter>();
                    // Hidden enemies are not taken directly. A hit on one falls through to the
                    // cell check, which also rejects hidden occupants.
                    if (potentialTarget != null && !potentialTarget.isHidden) {
                        GameManager.m.gameCamera.movementClaimed = true;
                        selectTarget(potentialTarget);
                        return; 
                    }
                    //then check for cell highlight selection
                    GridCell potentialCell = DrawnPath.Vec3ToGridCell(hit.point);
                    if (potentialCell != null) {
                        // Only the first occupant of a cell is considered, and it must be a
                        // visible enemy.
                        if (potentialCell.occupants.Count > 0) {
                            if (potentialCell.occupants[0].isEnemy() && potentialCell.occupants[0].isHidden == false) {
                                GameManager.m.gameCamera.movementClaimed = true;
                                selectTarget(potentialCell.occupants[0]);
                                NGUI_TacOverlay.tacOverlay.slideInChoices();
                            }
                        }
                    }
                }
            }
        }

        //check if you tap an enemy to snipe
        if (GarnotixInput.GetMouseButtonUp()) {
            // Any release clears the camera claim, even after a drag.
            GameManager.m.gameCamera.movementClaimed = false; //force release
            RaycastHit hit;
            // Thanks to short-circuiting, the raycast runs only for a release with no movement and
            // no UI under the pointer.
            if (!GarnotixInput.FingerMovedSinceFirstDown() && !UICamera.hoveredObject && Physics.Raycast(gameCam.ScreenPointToRay(GarnotixInput.lastPosition),out hit, 1000f,LayerMasks.enemyOrPassableGrid)) {
                //check for direct character selection
                EnemyCharacter potentialTarget = hit.collider.GetComponent<EnemyCharacter>();
                if (potentialTarget != null && !potentialTarget.isHidden) {
                    GameManager.m.gameCamera.movementClaimed = true;
                    selectTarget(potentialTarget);
                    return;
                }
                //then check for cell highlight selection
                GridCell potentialCell = DrawnPath.Vec3ToGridCell(hit.point);
                if (potentialCell != null) {
                    if (potentialCell.occupants.Count > 0) {    
                        if (potentialCell.occupants[0].isEnemy() && potentialCell.occupants[0].isHidden == false) {
                            GameManager.m.gameCamera.movementClaimed = true;
                            selectTarget(potentialCell.occupants[0]);
                            NGUI_TacOverlay.tacOverlay.slideInChoices();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Assumes the cell has an occupant. The icon is placed from the target's transform, not from
    /// the cell's position.
    /// </summary>
    public void selectTarget(GridCell cell) {
        targetCharacter = cell.occupants[0];
        if (overlayIcon != null) {
            overlayIcon.worldPosition = new Vector3(targetCharacter.transform.position.x, 1.0f, targetCharacter.transform.position.z);
            overlayIconGraphic.enabled = true;
        }
    }

    public void selectTarget(Character guy) {
        targetCharacter = guy;
        if (overlayIcon != null) {
            overlayIcon.worldPosition = new Vector3(targetCharacter.transform.position.x, 1.0f, targetCharacter.transform.position.z);
            overlayIconGraphic.enabled = true;
        }
    }

    /// <summary>
    /// The order of GameManager.enemyCharacters decides the default. If every enemy is dead or
    /// hidden, the target stays null and the search runs again next frame.
    /// </summary>
    public void findDefaultGuyToSnipe() {
        foreach (EnemyCharacter guy in GameManager.m.enemyCharacters) {
            if (!guy.isDead() && !guy.isHidden)  {
                selectTarget(guy);
                break;
            }
        }
    }

    public override void choiceCanceled() {
        if (overlayIconGraphic != null)
            overlayIconGraphic.enabled = false;
        base.choiceCanceled();
    }

    /// <summary>
    /// Plays the confirm voice line and hides the icon. Unlike stabilizing, only the character's
    /// own cell is claimed here, not the target's.
    /// </summary>
    public override void choiceConfirmed() {
        AudioController.Play(character.voiceType + "Confirm", 0.7f, 0.1f);
        if (overlayIconGraphic != null)
            overlayIconGraphic.enabled = false;

        if (legalToConfirm()) {
            //"claim" this as my cell... which is needed for enemy to path around me
            character.MyGridCell.claim();
            //MUST GO BEFORE assignToAI
            GameManager.m.makeCurrSoldierPathsLegal();
            parentTactic.assignAI();
        }
    }
}
