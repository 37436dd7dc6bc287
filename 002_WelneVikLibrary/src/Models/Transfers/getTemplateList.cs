/*
 * Wrapper around a template list, created empty rather than null so items can be added at once.
 */
using System.Collections.Generic;

namespace WelneVik.Library.Models.Transfers
{
    public class getTemplateList
    {
        public List<template> Templates { get; set; }
        public getTemplateList()
        {
            this.Templates = new List<template>();
        }
    }
}
