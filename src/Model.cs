namespace ESharper
{
}
