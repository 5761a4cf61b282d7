using UnityEngine;

/// <summary>
/// Combines two sub-choices, a grenade throw location and a waypoint move path, into one plan.
/// choosingForMove decides which sub-choice gets each frame's input. A release that changes the
/// throw cell to a non-null cell moves on to path choosing. Undo walks back through path actions
/// and then back to the throw. Legality depends on the throw alone, and confirming confirms the
/// throw and then the path.
/// </summary>
public class ChooseThrowAndGo: Choice {

    public ChooseWaypointPath choosePath;
    public ChooseThrownLocation chooseThrow;
    public bool choosingForMove;
    GridCell cellThrowingTo;
    public PlayerCharacter activeCharacter;

    /// <summary>
    /// SelectedItem must be a Grenade, because the result of the cast is used directly. The
    /// flashbang case is passed to the throw sub-choice as its final flag.
    /// </summary>
    public ChooseThrowAndGo(PlayerCharacter _activeCharacter, float throwDistance):base() {
        activeCharacter = _activeCharacter;
        Grenade g = activeCharacter.SelectedItem as Grenade;
        if (g.behavior == Grenade.GrenadeBehavior.Flashbang)
            chooseThrow = new ChooseThrownLocation(activeCharacter, throwDistance, true);
        else
            chooseThrow = new ChooseThrownLocation(activeCharacter, throwDistance, false);

        choosePath = new ChooseWaypointPath(activeCharacter);
        // Every constructor gives the move part a time budget of 3.0.
        choosePath.timeToMove = 3.0f;
    }

    /// <summary>
    /// Variant that presets the path sub-choice with a second waypoint cell and rotation.
    /// </summary>
    public ChooseThrowAndGo (PlayerCharacter _activeCharacter, float throwDistance, GridCell secondWaypointCell, float secondRotation):base() {
        activeCharacter = _activeCharacter;
        Grenade g = activeCharacter.SelectedItem as Grenade;
        if (g.behavior == Grenade.GrenadeBehavior.Flashbang)
            chooseThrow = new ChooseThrownLocation(activeCharacter, throwDistance, true);
        else
            chooseThrow = new ChooseThrownLocation(activeCharacter, throwDistance, false);

        choosePath = new ChooseWaypointPath(activeCharacter, secondWaypointCell, secondRotation);
        choosePath.timeToMove = 3.0f;
    }

    /// <summary>
    /// Copies keep the old maximum throw distance and chosen cell, and the path is rebuilt through
    /// ChooseWaypointPath's own copy constructor.
    /// </summary>
    public ChooseThrowAndGo(ChooseThrowAndGo oldChooseThrowAndGo):base() {
        activeCharacter = oldChooseThrowAndGo.activeCharacter;
        Grenade g = activeCharacter.SelectedItem as Grenade;
        if (g.behavior == Grenade.GrenadeBehavior.Flashbang)
            chooseThrow = new ChooseThrownLocation( activeCharacter, 
                                                    oldChooseThrowAndGo.chooseThrow.maxThrowDistance, 
                                                    oldChooseThrowAndGo.chooseThrow.cellToThrowTo, true); 
        else
            chooseThrow = new ChooseThrownLocation( activeCharacter, 
                                                    oldChooseThrowAndGo.chooseThrow.maxThrowDistance, 
                                                    oldChooseThrowAndGo.chooseThrow.cellToThrowTo, false); 

        choosePath = new ChooseWaypointPath(oldChooseThrowAndGo.choosePath);
        choosePath.timeToMove = 3.0f;
    }

    /// <summary>
    /// cellThrowingTo records the throw cell after initializing, so checkChoice can spot a change.
    /// An existing path, such as one carried over by the copy constructor, is initialized with tick
    /// marks starting at 2 and then left inactive while the throw is chosen.
    /// </summary>
    public override void initialize() {
        base.initialize();

        chooseThrow.initialize();
        cellThrowingTo = chooseThrow.cellToThrowTo;
        if (choosePath.waypointPath != null) {
            choosePath.waypointPath.tickMarkStartTime = 2;
            choosePath.waypointPath.initialize();
            choosePath.waypointPath.setInactive();
        }
    }

    public override void checkChoice() {
        if (choosingForMove) {
            choosePath.checkChoice();
        } else {
            chooseThrow.checkChoice();

            // The switch is checked only on release. For example, with a snapshot of null, tapping
            // cell A makes the two differ, and since A is not null the plan moves to path
            // choosing. Unselecting updates the snapshot to null without switching.
            if (GarnotixInput.GetMouseButtonUp()) {
                if (cellThrowingTo != chooseThrow.cellToThrowTo) {
                    cellThrowingTo = chooseThrow.cellToThrowTo;
                    if (cellThrowingTo != null)
                        switchToMoveChoice();
                }
            }
        }
    }

    public override bool legalToConfirm() {
        return chooseThrow.legalToConfirm();
    }

    /// <summary>
    /// An illegal confirm returns before any cleanup. Otherwise the undo button is hidden and the
    /// throw is confirmed before the path.
    /// </summary>
    public override void choiceConfirmed() {
        if (!legalToConfirm()) {
            ScDebug.Log("not legal to confirm");
            return;
        }
        AudioController.Play(activeCharacter.voiceType + "Confirm", 0.7f, 0.1f);
        NGUI_TacOverlay.tacOverlay.undoButton.SetActive(false);

        chooseThrow.choiceConfirmed();
        choosePath.choiceConfirmed();
    }

    /// <summary>
    /// Both sub-choices are cancelled whichever mode is active.
    /// </summary>
    public override void choiceCanceled() {
        base.choiceCanceled();
        NGUI_TacOverlay.tacOverlay.undoButton.SetActive(false);
        if (choosingForMove) {
            chooseThrow.choiceCanceled();
            choosePath.choiceCanceled();
        } else {
            chooseThrow.choiceCanceled();
            choosePath.choiceCanceled();
        }
    }

    /// <summary>
    /// The guard makes repeated calls harmless. The throw's allowed-cell highlights are cleared
    /// before the path starts.
    /// </summary>
    public void switchToMoveChoice() {
        if (choosingForMove == false) {
            chooseThrow.clearOutAllowedCells();
            choosingForMove = true;
            choosePath.waypointPath.tickMarkStartTime = 2;
            choosePath.initialize();
        }
    }

    /// <summary>
    /// The path is cancelled before the throw is set up again, so the two never take input
    /// together.
    /// </summary>
    public void switchToGrenadeChoice() {
        if (choosingForMove == true) {
            choosePath.choiceCanceled();
            choosingForMove = false;
            chooseThrow.initialize();
        }
    }

    /// <summary>
    /// In move mode with no path actions left, undo returns to throw mode and clears the chosen
    /// location; otherwise it undoes the last path action. In throw mode it just clears a chosen
    /// location.
    /// </summary>
    public void undo() {
        if (choosingForMove) {
            if (choosePath.undoManager.actions.Count == 0) {
                switchToGrenadeChoice();
                chooseThrow.unselectLocation();
            } else {
                choosePath.undoLastAction();
            }
        } else {
            if (chooseThrow.cellToThrowTo != null) {
                chooseThrow.unselectLocation();
            }
        }
    }
}
