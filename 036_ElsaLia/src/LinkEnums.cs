namespace ElsaLia
{
    // Missing from the first commit: the key_type values Link writes into OmegaConfigTable
    // (same order as CommonConfigTable.CommonConfigType: text first, then integer).
    public enum OmegaConifgType { VARCHAR, INT }

    // Missing from the first commit: a workflow step's run_action_option; 0 (the column's default) runs no action.
    public enum Argent_Action_Option { Neither = 0 }
}
