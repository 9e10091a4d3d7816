/*
 * A yes/no dialog. SetDescription and SetAction chain to set the text and the callback, and
 * OnConfirmation passes the answer to that callback and then closes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ConfirmationModal : ModalPanel {

	#pragma warning disable 0649, 0108
	[SerializeField] Text _title;
    [SerializeField] Text _description;
    #pragma warning restore 0649

    System.Action<bool> Confirmation;

    public void OnConfirmation(bool value){
        if(Confirmation != null)
            Confirmation(value);

        // The callback is cleared so that a later answer cannot reach it again.
        Confirmation = null;
        OnClose();
    }
    
    public ConfirmationModal SetDescription(string text){
        _description.text = text;
        return this;
    }

    public ConfirmationModal SetAction(System.Action<bool> cb){
        Confirmation = cb;
        return this;
    }
}
