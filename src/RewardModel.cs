/*
 * Serializable reward record with no fields beyond those DataBase declares.
 */
using System;

[Serializable]
public class RewardModel : DataBase {
}
